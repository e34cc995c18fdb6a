/*
 * Holds a dialog as a named list of DialogNode objects loaded from XML. Nodes are looked up by
 * their string id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System;
using UnityEngine;

[Serializable]
public class Dialog
{
    [XmlAttribute("name")]
    public string name = string.Empty;

    [XmlArray("nodes")]
    public List<DialogNode> nodes = new List<DialogNode>();

    public Dialog() { }

    /// <summary>
    /// Linear search that returns the first node with a matching id, or null when there is none.
    /// </summary>
    public DialogNode this[string indexer]
    {
        get
        {
            if (nodes != null)
                foreach (var dialog in nodes)
                    if (dialog.id == indexer)
                        return dialog;

            return null;
        }
    }

    /// <summary>
    /// Deserializes the TextAsset's raw bytes as a Dialog. A null asset is logged and yields null.
    /// </summary>
    public static Dialog LoadFromAsset(TextAsset dataAsset)
    {
        if (dataAsset != null)
        {
            var xmlSerializer = new XmlSerializer(typeof(Dialog));
            var stream = new MemoryStream(dataAsset.bytes);

            var readed = (Dialog)xmlSerializer.Deserialize(stream);
            stream.Close();
            return readed;
        }
        else
        {
            Debug.Log("dataAsset not setted");
            return null;
        }
    }
}
