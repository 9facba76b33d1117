using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Per-character settings read from the bundled JSON array, cached by id. Sorting puts unlocked
/// characters first, then orders by number.
/// </summary>
public class DaldedorData : System.IComparable<DaldedorData> {

	private static Dictionary<DaldedorID, DaldedorData> storedData = new Dictionary<DaldedorID, DaldedorData>();

	private static JSONArray jsonData;
	
	public DaldedorData(DaldedorID id, JSONNode json) {
		this.id = id;
		this.name = id.ToString();
		// Enum.Parse throws if "size" is missing or is not a DaldedorSize name. Numeric and boolean
		// fields fall back to SimpleJSON defaults when absent.
		this.size = (DaldedorSize) System.Enum.Parse(typeof(DaldedorSize), json["size"].Value);
		this.number = json["number"].AsInt;
		this.allowFlip = json["allowFlip"].AsBool;
		this.registryOffsetX = json["registryOffsetX"].AsFloat;
		this.registryScale = json["registryScale"].AsFloat;
		this.roomScale = json["roomScale"].AsFloat;
		this.playgroundScale = json["playgroundScale"].AsFloat;
		this.feedingScale = json["feedingScale"].AsFloat;
		this.groomingScale = json["groomingScale"].AsFloat;
		this.flashlightScale = json["flashlightScale"].AsFloat;
		this.tunesScale = json["tunesScale"].AsFloat;
		this.fateScale = json["fateScale"].AsFloat;
		this.titleScale = json["titleScale"].AsFloat;
		this.weight = json["weight"].AsFloat;
		this.groomingMud = json["groomingMud"].AsBool;
		this.groomingFluff = json["groomingFluff"].AsBool;
		this.groomingScrape = json["groomingScrape"].AsBool;
		this.groomingWet = json["groomingWet"].AsBool;
		this.allowHatch = json["allowHatch"].AsBool;
		this.startUnlocked = json["startUnlocked"].AsBool;
		
		// Case-insensitive; any other value or a missing field means the character is allowed on
		// every platform.
		string platformName = json["platform"].Value.ToLower();
		switch (platformName) {
			case "android":
				this.platform = DaldedorPlatform.Android;
				break;
			case "ios":
				this.platform = DaldedorPlatform.iOS;
				break;
			default:
				this.platform = DaldedorPlatform.Any;
				break;
		}
	}

    private static void LoadData() {
		// The file is parsed once per run; after that the cached array is reused.
		if (jsonData != null) {
			return;
		}
		
		TextAsset dataFile = Resources.Load<TextAsset>("Shared/Data/DaldedorData");
        jsonData = JSON.Parse(dataFile.text).AsArray;
    }

    public static DaldedorData DataForDaldedor(DaldedorID id)
    {

        LoadData();

		if(storedData.ContainsKey(id)) {
			return storedData[id];
		}
		
		// Linear search matching each entry's "name" against the enum name; only the first match
		// is used.
		foreach(JSONNode pkmnData in jsonData) {
				if(pkmnData["name"].Value == id.ToString() )
				{
					DaldedorData data = new DaldedorData(id, pkmnData);
					if (!storedData.ContainsKey(id)) {
						storedData.Add(id, data);
					}
					return data;
				}
		}

        // Null when no JSON entry has this name; callers that dereference the result will then
        // throw.
        return null;
    }
	
	public static DaldedorData[] GetSortedDaldedor() {
		
		List<DaldedorData> list = new List<DaldedorData>();
		
		// Assumes DaldedorID values run 0..count-1 with no gaps; a missing or duplicate value
		// breaks the cast loop.
		int pkmnCount = System.Enum.GetValues(typeof(DaldedorID)).Length;
		for(int i = 0; i < pkmnCount; i++)
		{
			DaldedorID id = (DaldedorID) i;
			DaldedorData data = DaldedorData.DataForDaldedor(id);
			// Every DaldedorID needs a JSON entry, or data is null and this line throws.
			if(data.AllowedOnThisPlatform()) {
				list.Add(data);
			}
		}
		list.Sort();
		return list.ToArray();
	}
	
	
	public DaldedorID id { get; private set; }
	
	/// <summary>
	/// Complete Pokedex number (of actually characters included in game)
	/// </summary>
	public int number { get; private set; }
	
	public string name {get; private set; }
	
	/// <summary>
	/// Determined primarily by height
	/// </summary>
	public DaldedorSize size { get; private set; }
	
	// ################################################
	// ####### Animation ##############################
	
	/// <summary>
	/// Mostly symmetrical
	/// </summary>
	public bool allowFlip { get; private set; }
	
	/// <summary>
	/// 'Fudge factor' needed to x-center sprites in registration
	/// display because of 'dead space' in sprite.
	/// </summary>
	public float registryOffsetX { get; private set; }
	
	/// <summary>
	/// Since the pixels-per-unit for the registration scene is
	/// relatively small, it requires a unique scale andjustment
	/// </summary>
	public float registryScale { get; private set; }
	
	/// <summary>
	/// Adjustment for sprite size in the decorate scene.
	/// </summary>
	public float roomScale { get; private set; }
	
	/// <summary>
	/// Adjustment for sprite size in the playground scene
	/// </summary>
	public float playgroundScale { get; private set; }
	
	public float feedingScale { get; private set; }
	public float groomingScale { get; private set; }
	public float flashlightScale { get; private set; }
	public float tunesScale { get; private set; }
	public float fateScale { get; private set; }
	public float titleScale { get; private set; }
	
	/// <summary>
	/// In kg
	/// </summary>
	public float weight { get; private set; }
	
	/// <summary>
	/// allows this pkmn to appear in the mud mask
	/// </summary>
	public bool groomingMud { get; private set; }
	
	/// <summary>
	/// allows this pkmn to appear in the fluff mask
	/// </summary>
	public bool groomingFluff { get; private set; }
	
	/// <summary>
	/// allows this pkmn to appear in the scrape mask
	/// </summary>
	public bool groomingScrape { get; private set; }
	
	/// <summary>
	/// allows this pkmn to appear in the shower mask
	/// </summary>
	public bool groomingWet { get; private set; }

	/// <summary>
	/// allows this pkmn to appear in the room
	/// </summary>
	public bool allowHatch { get; private set; }
	
	public bool startUnlocked { get; private set; }
	
	public DaldedorPlatform platform { get; private set; }
	
	/// <summary>
	/// Is this Pokémon unlocked, based on the main save log?
	/// </summary>
	public bool unlocked
	{
		get {
			return DaldedorUnlocks.IsDaldedorUnlocked(id);
		}
	}

	
	/// <summary>
	/// compares DaldedorData by status/pokedex number.
	/// Currently unlocked daldedor items will be the lowest index
	/// </summary>
	public int CompareTo(DaldedorData other) {
		if (other == null) {
			return 1;
		}
		// Equal unlock state falls back to number; for example, unlocked #5 sorts before locked
		// #2.
		if (this.unlocked == other.unlocked) {
			return this.number.CompareTo(other.number);
		}
		if (this.unlocked == true) {
			return -1;
		}
		return 1;

	}

	/// <summary>
	/// Returns true if daldedor data matches platform,
	/// or there is no platform restriction
	/// </summary>
	public bool AllowedOnThisPlatform() {
		if (platform == DaldedorPlatform.Any) {
			return true;
		}
		
		switch (Application.platform) {
		
		case RuntimePlatform.Android:
			return (this.platform == DaldedorPlatform.Android);
		
		case RuntimePlatform.IPhonePlayer:
			return (this.platform == DaldedorPlatform.iOS);

		}
		// Platforms other than Android and iPhone, including the editor, accept only entries whose
		// platform is Any.
		return false;
	}


    public static bool AllowedOnThisPlatform(DaldedorID id)
    {
        DaldedorData data = DaldedorData.DataForDaldedor(id);
        return data.AllowedOnThisPlatform();
    }


    public override string ToString() {
		return name;
	}
}
