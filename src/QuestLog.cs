/*
 * Reads dialog nodes from an XML text asset into a QuestLog, keeps the latest one in a static
 * field, and looks nodes up by id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Xml.Serialization;
using System.IO;

[Serializable]
public class QuestLog  {
    public QuestLog(){
	}

	[XmlArray("nodes")]
	public List<DialogNode> nodes = new List<DialogNode>();

	public static QuestLog quests = null;

	public DialogNode this[string indexer]
	{ 
		get {
			if (nodes != null) {
				foreach (DialogNode node in nodes) {
					// The first node whose id matches wins; no match or a null list yields null.
					if (node.id == indexer) {
						return node;
					}
				}
			}
			return null;
		}
	}

	public static QuestLog LoadFromAsset (TextAsset dataAsset) {
		if (dataAsset != null) {
			XmlSerializer serializer = new XmlSerializer (typeof(QuestLog));
			Stream reader = new MemoryStream (dataAsset.bytes);
			XmlReaderSettings settings = new XmlReaderSettings ();
			// DTDs are skipped and no resolver is set, so nothing external is fetched.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create (reader, settings);
			var data = (QuestLog)serializer.Deserialize (xmlReader);
			reader.Close ();
			// Each successful load replaces the shared log.
			quests = data;
			return data;
		} else {
			Debug.Log ("dataAsset not setted");
			return null;
		}
	}
}
