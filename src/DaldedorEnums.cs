/*
 * Declares the enums that describe a daldedor: a numeric value for each named size, the platforms
 * and directions it may use, and an ID for each creature.
 */
using UnityEngine;
using DG.Tweening;


public enum DaldedorSize
{
	XXSmall = 200,
	XSmall = 270,
	Small = 340,
	Medium = 400,
	Large = 470, 
	XLarge = 580,
	XXLarge = 700,
	Huge = 1370,
	/// <summary>
	/// TinyMedium through Gigantic reuse the values of XXSmall through Huge. For example,
	/// TinyMedium and XXSmall are both 200, so they compare equal and ToString may show either
	/// name.
	/// </summary>
	TinyMedium = 200,
	Short = 270,
	Tall = 400,
	Giant = 580,
	Titantic = 700,
	Gigantic = 1370,
	Gen1Tier1 = 210,
	Gen1Tier1_5 = 250,
	Gen2Tier1 = 300,
	Gen3Tier1 = 360,
	Gen4Tier1 = 430,
	Gen5Tier1 = 520,
	Gen6Tier1 = 640,
	Gen7Tier1 = 800
}

//used in spawn/despawn logic to determine which daldedor can be seen on this platform
public enum DaldedorPlatform {Any, Android, iOS}

public enum DaldedorDirection {Both, Left, Right, None}

/// <summary>
/// Values run from 0 in the listed order. The per-minigame ID enums number their own subsets from 0
/// as well.
/// </summary>
public enum DaldedorID
{
	AlolanRaichu, 
	AlolanSandshrew,
	AlolanVulpix,
	Bounsweet,
	Bulbasaur,
	Chansey,
	Charmander,
	Chespin,
	Chikorita,
	Chimchar,	
	Cleffa,
	Combee,
	Cyndaquil, 
	Delibird,
	Eevee,
	Elekid,
	Fennekin,
	Froakie,
	Grubbin,
	Hoothoot,
	Hoppip, 
	Komala, 
	Litten,
	Magby,
	Magikarp,
	Meowth,
	Mudkip,
	Munchlax,
	Oshawott,
	Pichu,
	Pikachu,
	Pikipek,
	Piplup,
	Popplio,
	Pyukumuku,
	Rockruff,
	Rowlet,
	Salandit,
	Smeargle,
	Snivy,
	Snorlax,
	Snubbull,
	Squirtle,
	Teddiursa,
	Tepig,
	Togedemaru,
	Togepi,
	Torchic,
	Totodile,
	Treecko, 
	Turtwig,
	Wobbuffet,
	Wooper,
	ZygardeCore
}
