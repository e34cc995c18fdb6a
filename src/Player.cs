/*
 * Holds player progress as one XML-serialized object in the static info. It stores the current
 * star and object, the used and discovered point ids per system and planet, the scanner power, the
 * jump distance and a snapshot of the trigger values. Static helpers find or lazily create the
 * records for the current star and object. Save copies Logic.triggers into the snapshot before
 * writing, and Load reads the file and rebuilds Logic.triggers from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.IO;
using System.Text;

[Serializable]
public class Player {
	[Serializable]
	public class VisitedPlanet  {
		[XmlAttribute("id")]
		public int id = -1;
		[XmlArrayItem("u")]
		[XmlArray("used")]
		public List<int> usedPoints;
		[XmlArrayItem("d")]
		[XmlArray("disc")]
		public List<int> discoveredPoints;
		[XmlAttribute("all")]
		public bool all = false;
	}
	
	[Serializable]
	public class VisitedStarSystem {
		[XmlAttribute("id")]
		public int id = -1;
		[XmlArray("planet")]
		[XmlArrayItem("p")]
		public List<VisitedPlanet> visitedPlanets;
	}
	
	/// <summary>
	/// Appended to Application.persistentDataPath, hence the leading slash.
	/// </summary>
	const string playerSaveFile = "/player.xml";
	
	[XmlIgnore]
	public static Player info;
	[XmlAttribute("starId")]
	public int starId;
	[XmlIgnore]
	public int StarId {
		get { return starId; }
		set {
			starId = value;
			// Assigning StarId writes the whole player state to disk at once.
			Save(playerSaveFile); //Dont destroy, it be important!
		}
	}
	
	[XmlAttribute("objId")]
	public int currentObjectId;
	[XmlArray("visited")]
	public List<VisitedStarSystem> visitedSystems = new List<VisitedStarSystem>();
	
	[XmlAttribute("scanner")]
	public int scannerPower;
	[XmlAttribute("jump")]
	public float jumpDistance = 5;
	
	[XmlArray("triggers")]
	[XmlArrayItem("t")]
	public Logic.Trigger[] triggers;
	[XmlIgnore]
	public Logic.Trigger[] ResourceList {
		// Built on each call from resource-type triggers whose value is above zero.
		get {
			List<Logic.Trigger> resources = new List<Logic.Trigger>();
			foreach (Logic.Trigger t in Logic.triggers.triggerList.Values) {
				if (t.type == Logic.Trigger.Type.resource && t.value > 0) {
					resources.Add(t);
				}
			}
			return resources.ToArray();
		}
	}
	
	/// <summary>
	/// Adds a record when none matches, so even a query grows visitedSystems.
	/// </summary>
	private VisitedStarSystem GetVisitedSystem(int systemId) {
		foreach(VisitedStarSystem s in visitedSystems) {
			if (systemId == s.id) {
				return s;
			}
		}
		
		VisitedStarSystem newVisitedSystem = new VisitedStarSystem();
		newVisitedSystem.id = systemId;
		visitedSystems.Add(newVisitedSystem);
		
		return newVisitedSystem;
	}
	
	public static bool IsPlanetVisited(int planetId) {
		VisitedStarSystem system = info.GetVisitedSystem(info.StarId);
		if (system.visitedPlanets != null) {
			foreach (VisitedPlanet p in system.visitedPlanets) {
				if (planetId == p.id) {
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Also creates a planet record on lookup, so after any point query on a planet IsPlanetVisited
	/// returns true for it.
	/// </summary>
	private VisitedPlanet GetVisitedPlanet(int planetId) {
		VisitedStarSystem system = info.GetVisitedSystem(info.StarId);
		if (system.visitedPlanets != null) {
			foreach (VisitedPlanet p in system.visitedPlanets) {
				if (planetId == p.id) {
					return p;
				}
			}
		} else {
			system.visitedPlanets = new List<VisitedPlanet>();
		}
		
		VisitedPlanet newPlanet = new VisitedPlanet();
		newPlanet.id = planetId;
		system.visitedPlanets.Add(newPlanet);
		
		return newPlanet;
	}
	
	public static void VisitPoint(int pointId) {
		VisitedPlanet planet = info.GetVisitedPlanet(info.currentObjectId);
		// Adding is skipped for an id already present, so repeated calls keep one entry.
		if (planet.usedPoints == null)
			planet.usedPoints = new List<int>();
		if (!planet.usedPoints.Contains(pointId))
			planet.usedPoints.Add(pointId);
	}
	
	public static bool IsPointVisited(int pointId) {
		VisitedPlanet planet = info.GetVisitedPlanet(info.currentObjectId);
		if (planet.usedPoints == null) 
			return false;
		else return planet.usedPoints.Contains(pointId);
	}
	
	public static void DiscoverPoint(int pointId) {
		VisitedPlanet planet = info.GetVisitedPlanet(info.currentObjectId);
		if (planet.discoveredPoints == null)
			planet.discoveredPoints = new List<int>();
		if (!planet.discoveredPoints.Contains(pointId))
			planet.discoveredPoints.Add(pointId);
	}
	
	public static bool IsPointDiscovered(int pointId) {
		VisitedPlanet planet = info.GetVisitedPlanet(info.currentObjectId);
		if (planet.discoveredPoints == null) 
			return false;
		else return planet.discoveredPoints.Contains(pointId);
	}
	
	/// <summary>
	/// Runs before Player is first used, seeding six resource triggers at zero and an empty Player.
	/// </summary>
	static Player() {
		string[] startingRes = {
			"antimatter",
			"rare_materials",
			"transuranic",
			"bio_materials",
			"artifical_materials",
			"info_source_materials"
		}; 
		foreach(string s in startingRes) {
			Logic.triggers.triggerList.Add(s, new Logic.Trigger(s, 0, Logic.Trigger.Type.resource));
		}
		
		info = new Player();
	}
	
	public static void Load(string fileName = playerSaveFile) {
		info = LoadFromFile(fileName);
		// The trigger list is cleared before the null check, so with no file it stays empty and
		// info becomes a fresh Player.
		Logic.triggers.triggerList.Clear();
		if (info != null) {
			if (info.triggers != null) {
				foreach(Logic.Trigger t in info.triggers) {
					Logic.triggers.triggerList.Add(t.name, t);
				}
			}
		} else {
			info = new Player();
		}
	}
	
	public static void Save(string fileName = playerSaveFile) {
		if (info != null) {
			// Overwrites the stored snapshot with the current trigger values before writing.
			info.triggers = new Logic.Trigger[Logic.triggers.triggerList.Values.Count];
			Logic.triggers.triggerList.Values.CopyTo(info.triggers, 0);
			SaveToFile(info, fileName);
		}
	}
	
	public static bool IsHaveSaveFile(string fileName = playerSaveFile) {
		string path = Application.persistentDataPath + fileName;
		
		return File.Exists(path);
	}
	
	private static Player LoadFromFile (string fileName = playerSaveFile) {
		string path = Application.persistentDataPath + fileName;
		if (File.Exists(path)) {
			XmlSerializer serializer = new XmlSerializer(typeof(Player));
			Stream reader = new FileStream(path, FileMode.Open);
			System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
			// With no resolver, external references such as DTDs are not fetched.
			settings.XmlResolver = null;
			System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings);
			try {
				return (Player)serializer.Deserialize(xmlReader);
			} finally {
				xmlReader.Close();
				reader.Close();
			}
		}
		return null;
	}
	
	private static void SaveToFile (Player structure, string fileName = playerSaveFile) {
		string path = Application.persistentDataPath + fileName;
		
		XmlSerializer serializer = new XmlSerializer(typeof(Player));
		// Creates or overwrites the file as UTF-8, indented with spaces.
		System.Xml.XmlTextWriter textWriter = new System.Xml.XmlTextWriter(path, Encoding.UTF8);
		textWriter.Formatting = System.Xml.Formatting.Indented;
		textWriter.IndentChar = ' ';
		
		serializer.Serialize(textWriter, structure);
		textWriter.Close();
	}
}
