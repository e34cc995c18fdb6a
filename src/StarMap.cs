/*
 * Holds the galaxy map: a list of star systems, each with a star and several planets that carry
 * interest points. The map lives in one static instance and is stored as XML under the app's
 * persistent data path. The static constructor loads it on first use of any member. When the file
 * is missing or fails to parse, Load calls GenerateStars, whose StarSystem constructor fills each
 * system through GenerateSystem, and then saves the result. Positions are stored as integer
 * thousandths so they serialize as attributes. Stars exposes the list to the state controllers,
 * which index it by star id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class StarMap
{
    /// <summary>
    /// Path relative to Application.persistentDataPath; Load, Save and the file helpers append it.
    /// </summary>
    private const string starMapSaveFile = "/map.xml";
    /// <summary>
    /// Runs on first access to any StarMap member, so Stars is filled before any caller reads it; a
    /// missing or unreadable file triggers generation and a save here.
    /// </summary>
    static StarMap()
    {
        Load(starMapSaveFile);
    }

    static StarMap instance = null;

    /// <summary>
    /// Renaming any XML name here or in the nested classes makes older files fail to deserialize;
    /// LoadFromFile reports that as null, and Load answers by generating a new map.
    /// </summary>
    [XmlArray("stars")]
    [XmlArrayItem("s")]
    public List<StarSystem> stars = new List<StarSystem>();

    [XmlIgnore]
    public static List<StarSystem> Stars
    {
        // Throws if instance is null; Load always leaves it non-null.
        get { return instance.stars; }
    }

    [System.Serializable]
    public class SpaceObject
    {
        [XmlAttribute("n")]
        public string name = string.Empty;
        [XmlAttribute("t")]
        public SpaceObjectType type = SpaceObjectType.planet;
        [XmlAttribute("r")]
        public float size = 1f;
        [XmlAttribute("d")]
        public float distance = 0f;
        [XmlAttribute("a")]
        public float angle = 0f;

        [XmlAttribute("s")]
        public int seed = 0;

        /// <summary>
        /// Gradient colours for the object, written as nested elements; PlanetarController turns
        /// them into evenly spaced gradient keys.
        /// </summary>
        public Color32[] colorKeys;

        [XmlArray("points")]
        [XmlArrayItem("p")]
        public InterestPoint[] points;

        public SpaceObject() { }
    }

    [System.Serializable]
    public class InterestPoint
    {
        [XmlAttribute("t")]
        public PointType type;
        [XmlAttribute("x")]
        public int x = 0;
        [XmlAttribute("y")]
        public int y = 0;
        [XmlAttribute("z")]
        public int z = 0;
        [XmlAttribute("id")]
        public int id = 0;
        /// <summary>
        /// Set at generation from a range that depends on the type: 0..1 for resource points, 0..2
        /// for biological, 0..3 for artificial and energy.
        /// </summary>
        [XmlAttribute("v")]
        public int visible = 0;

        /// <summary>
        /// Stored as integer thousandths; the setter truncates toward zero, so 1.2347 is saved as
        /// 1234 and reads back as 1.234.
        /// </summary>
        [XmlIgnore]
        public Vector3 position
        {
            get { return new Vector3((float)x / 1000, (float)y / 1000, (float)z / 1000); }
            set
            {
                this.x = (int)(value.x * 1000);
                this.y = (int)(value.y * 1000);
                this.z = (int)(value.z * 1000);
            }
        }

        public InterestPoint(PointType newType, Vector3 newPosition, int visibility = 0)
        {
            type = newType;
            position = newPosition;
            this.visible = visibility;
        }

        public InterestPoint() { }
    }

    [System.Serializable]
    public class StarSystem
    {
        [XmlAttribute("id")]
        public int index = -1;
        [XmlAttribute("name")]
        public string name = string.Empty;
        [XmlAttribute("x")]
        public int x = 0;
        [XmlAttribute("y")]
        public int y = 0;
        [XmlAttribute("z")]
        public int z = 0;
        [XmlAttribute("t")]
        public SystemType systemType;

        [XmlArray("obj")]
        [XmlArrayItem("o")]
        public List<SpaceObject> objects = new List<SpaceObject>();

        [XmlIgnore]
        public Vector3 position
        {
            get { return new Vector3((float)x / 1000, (float)y / 1000, (float)z / 1000); }
            set
            {
                this.x = (int)(value.x * 1000);
                this.y = (int)(value.y * 1000);
                this.z = (int)(value.z * 1000);
            }
        }
        /// <summary>
        /// Generating constructor: it sets the type, derives the name from the id and immediately
        /// fills objects through GenerateSystem.
        /// </summary>
        public StarSystem(int id, Vector3 newPosition)
        {
            position = newPosition;
            systemType = SystemType.yellowDwarf;
            this.index = id;
            this.name = "star " + id.ToString();
            GenerateSystem(this, id);
        }

        /// <summary>
        /// XmlSerializer calls the parameterless constructors on load; they skip generation, so
        /// loaded data stays as it was read.
        /// </summary>
        public StarSystem() { }
    }

    public static int GetNearestStar(Vector3 position)
    {
        // Linear scan by squared distance that keeps the first of equal minimums; it needs at
        // least one star, because reading Stars[0] throws on an empty list.
        int resultStarIndex = 0;
        float dist = (position - Stars[resultStarIndex].position).sqrMagnitude;
        for (int i = 1; i < Stars.Count; i++)
        {
            if (dist > (position - Stars[i].position).sqrMagnitude)
            {
                dist = (position - Stars[i].position).sqrMagnitude;
                resultStarIndex = i;
            }
        }
        return resultStarIndex;
    }

    public void GenerateStars()
    {
        // Stars sit on a 30 by 30 grid with 3-unit spacing centred on cell (15,15); jitter is up
        // to ±1.8 in X and Z and ±1 in Y.
        float weightX = 1.8f;
        float weightZ = 1.8f;
        float weightY = 1.0f;
        stars = new List<StarSystem>();
        int starId = 0;
        Vector3 shift = new Vector3(weightX, weightY, weightZ);
        for (int i = 0; i < 30; i++)
        {
            for (int j = 0; j < 30; j++)
            {
                // Cells more than 5 cells from the centre keep a star about half the time; nearer
                // cells keep one about 90% of the time.
                float dist = Mathf.Sqrt((i - 15) * (i - 15) + (j - 15) * (j - 15));
                if (dist > 5)
                {
                    if (Random.Range(0f, 100f) > 50)
                        continue;
                }
                else if (dist > 7)
                {
                    if (Random.Range(0f, 100f) > 20)
                        continue;
                }
                else if (dist <= 15)
                {
                    if (Random.Range(0f, 100f) > 90)
                        continue;
                }
                else
                    continue;
                float columnShift = 0f;
                // Even columns shift 1.5 units in Z, which staggers the rows: cell (16,15) lands
                // near (3, 0, 1.5) before jitter.
                if (i % 2 == 0)
                    columnShift = 0.5f;
                StarSystem system = new StarSystem(starId, new Vector3((i - 15) * 3 + Random.Range(-shift.x, shift.x), Random.Range(-shift.y, shift.y), (columnShift + j - 15) * 3 + Random.Range(-shift.z, shift.z)));
                // starId counts only kept stars, so ids stay contiguous and equal list indices.
                starId++;
                stars.Add(system);
            }
        }
    }

    private static void GenerateSystem(StarSystem system, int starIndex)
    {
        // The star is always objects[0]; a hyperjump sets currentObjectId to 0, so the ship
        // arrives at the star.
        SpaceObject star = new SpaceObject();
        star.name = "Star";
        star.type = SpaceObjectType.star;
        star.colorKeys = GenerateStarColorKeys();
        system.objects.Add(star);

        // The planet count is one draw from 3..7.
        for (int planetIndex = 0, planetCount = Random.Range(3, 8); planetIndex < planetCount; planetIndex++)
        {
            SpaceObject planet = new SpaceObject();
            planet.name = "planet " + planetIndex.ToString();
            planet.type = SpaceObjectType.planet;
            // Rocky planets get size 0.24..0.48; orbits lie near 2, 4, 6 units and so on, each
            // ±0.4, so neighbouring distance ranges never overlap.
            planet.size = Random.Range(0.6f, 1.2f) * 0.4f;
            planet.distance = (planetIndex + 1) * 2 + Random.Range(-0.4f, 0.4f);
            planet.angle = Random.Range(0f, 360f);
            // Random.Range(1, 6) returns 1..5, so about one planet in five becomes a gas giant of
            // size 0.64..0.84, and gas giants get no points.
            if (Random.Range(1, 6) == 1)
            {
                planet.size = Random.Range(1.6f, 2.1f) * 0.4f;
                planet.type = SpaceObjectType.gasGiant;
            }
            if (planet.type == SpaceObjectType.planet)
            {
                List<InterestPoint> points = new List<InterestPoint>();
                // Each point type has its own roll (90%, 20%, 15%, 10%), and a passing roll adds a
                // batch of points spread over the surface at radius size.
                if (Random.Range(0, 100) < 90)
                    for (int i = 0, count = Random.Range(10, 45); i < count; i++)
                    {
                        points.Add(new InterestPoint(PointType.resoursePoint, Random.onUnitSphere * planet.size, Random.Range(0, 2)));
                    }
                if (Random.Range(0, 100) < 20)
                    for (int i = 0, count = Random.Range(10, 25); i < count; i++)
                    {
                        points.Add(new InterestPoint(PointType.biologycalPoint, Random.onUnitSphere * planet.size, Random.Range(0, 3)));
                    }
                if (Random.Range(0, 100) < 15)
                    for (int i = 0, count = Random.Range(4, 12); i < count; i++)
                    {
                        points.Add(new InterestPoint(PointType.artificalPoint, Random.onUnitSphere * planet.size, Random.Range(0, 4)));
                    }
                if (Random.Range(0, 100) < 10)
                    for (int i = 0, count = Random.Range(4, 10); i < count; i++)
                    {
                        points.Add(new InterestPoint(PointType.energyPoint, Random.onUnitSphere * planet.size, Random.Range(0, 4)));
                    }
                if (points.Count > 0)
                {
                    // Ids are reassigned from array positions, so they run 0..n-1 across all types
                    // in insertion order.
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i].id = i;
                    }
                    planet.points = points.ToArray();
                }
            }
            planet.colorKeys = GenerateColorKeys();
            system.objects.Add(planet);
        }
    }

    private static Color32[] GenerateColorKeys()
    {
        // 3..7 keys, each channel 0..254, all fully opaque.
        Color32[] colorKeys = new Color32[Random.Range(3, 8)];
        for (int i = 0; i < colorKeys.Length; i++)
        {
            colorKeys[i] = new Color32((byte)Random.Range(0,255), (byte)Random.Range(0,255), (byte)Random.Range(0, 255), 255);
        }
        return colorKeys;
    }

    private static Color32[] GenerateStarColorKeys()
    {
        Color32[] colorKeys = new Color32[Random.Range(3, 8)];
        for (int i = 0; i < colorKeys.Length; i++)
        {
            // Red and green share one value and blue is drawn separately, both 150..254, which
            // gives pale tones from yellowish to bluish.
            byte redGreen = (byte)Random.Range(150, 255);
            byte blue = (byte)Random.Range(150, 255);
            colorKeys[i] = new Color32(redGreen, redGreen, blue, 255);
        }
        return colorKeys;
    }

    public static void Save(string fileName = starMapSaveFile)
    {
        // Calling Save runs the static constructor first, so instance is normally set by this
        // point.
        if (instance != null)
            SaveToFile(instance, fileName);
    }

    public static void Load(string fileName = starMapSaveFile)
    {
        // A missing file and unparsable XML both come back as null and lead to a fresh map that is
        // saved at once; other I/O errors propagate.
        instance = LoadFromFile(fileName);
        if (instance == null)
        {
            instance = new StarMap();
            instance.GenerateStars();
            Save(starMapSaveFile);
        }
    }

    public static StarMap LoadFromFile(string fileName = starMapSaveFile)
    {
        if (System.IO.File.Exists(Application.persistentDataPath + fileName))
        {
            System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(StarMap));
            // The stream is closed in finally whether deserialization returns or throws.
            System.IO.Stream reader = new System.IO.FileStream(Application.persistentDataPath + fileName, System.IO.FileMode.Open);
            try
            {
                return (StarMap)deserializer.Deserialize(reader);
            }
            catch (System.InvalidOperationException)
            {
                // A corrupt or older map file is treated as missing, so Load generates a new one.
                return null;
            }
            finally
            {
                reader.Close();
            }
        }
        return null;
    }

    public static void SaveToFile(StarMap structure, string fileName = starMapSaveFile)
    {
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(StarMap));
        // Overwrites the file at persistentDataPath + fileName as indented UTF-8 XML.
        System.Xml.XmlTextWriter xmlTextWriter = new System.Xml.XmlTextWriter(Application.persistentDataPath + fileName, System.Text.Encoding.UTF8);
        xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
        xmlTextWriter.IndentChar = ' ';
        serializer.Serialize(xmlTextWriter, structure);
        xmlTextWriter.Close();
    }
}
