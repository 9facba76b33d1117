/// <summary>
/// Enums for sound, voice and music categories, loadable scenes, note lengths, creature voices, and
/// the creature and tool IDs of each minigame.
/// </summary>
public enum BraviRixSFX {All, Game_Feeding,Game_Flashlight,Game_Grooming,Game_Playground,Game_Puzzles,Game_Stars,Game_Stories__Book1,Game_Stories__Book2,Game_Stories__Book3,Game_Stories,Game_Tunes__Breathy,Game_Tunes__Creature,Game_Tunes,Game_Tunes__GeneralHigh,Game_Tunes__GeneralHighBreathy,Game_Tunes__GeneralHighExtreme,Game_Tunes__GeneralHighPure,Game_Tunes__GeneralVeryHigh,Game_Tunes__GeneralVeryLow,Game_Tunes__Monster,Game_Tunes__Songs,Game_Tunes__Underwater, Daldedor, Registry, Rooms}
public enum BraviRixMusic {All}
public enum BraviRixVO {All, Celebration, Game_Feeding,Game_Flashlight,Game_Grooming,Game_Playground,Game_Puzzles,Game_Stars,Game_Stories__Book1,Game_Stories__Book2,Game_Stories__Book3,Game_Stories, Game_Tunes, Registry, Room_Hub, Room_Lounge, Room_Playroom, Room_Tower, Title}
/// <summary>
/// Some scene names also appear in BraviRixVO with other numbers, so the two relate only by name.
/// For example, Title is 1 here and 18 there.
/// </summary>
public enum LoadableScene {Init, Title, Room_Hub, Room_Tower, Room_Lounge, Room_Playroom, Game_Feeding, Game_Flashlight, Game_Grooming, Game_Puzzles, Game_Stars, Game_Tunes, Game_Stories, Game_Stories_Select, Celebration, Game_Playground, Registry}
/// <summary>
/// Each value is the fraction of a whole note it names, so quarter = 4 means one quarter of a
/// whole.
/// </summary>
public enum NoteLength { whole = 1, half = 2, quarter = 4, eighth = 8, sixteenth = 16}
public enum DaldedorVoice { Breathy, Creature, GeneralHigh, GeneralHighBreathy, GeneralHighExtreme, GeneralHighPure, GeneralVeryHigh, GeneralVeryLow, Monster, Underwater}
/// <summary>
/// The same name has a different number here than in DaldedorID (Bulbasaur is 0 here and 4 there),
/// so converting by casting the number picks the wrong creature.
/// </summary>
public enum DaldedorID_Tunes { Bulbasaur, Chespin, Delibird, Fennekin, Hoothoot, Magikarp, Munchlax, Piplup, Popplio, Smeargle, Snivy, Snorlax, Snubbull, Squirtle, Teddiursa, Wobbuffet}
/// <summary>
/// Snivy is 12 here but 39 in DaldedorID. Converting by name, for example with Enum.Parse, keeps
/// the match.
/// </summary>
public enum ConstellationID { AlolanRaichu, Chansey, Cleffa, Elekid, Froakie, Grubbin, Hoppip, Komala, Magby, Pichu, Pikipek, Pyukumuku, Snivy, Snorlax, Teddiursa, Togedemaru, Togepi, Totodile, Treecko, Wobbuffet, Wooper, ZygardeCore}
public enum DaldedorID_Grooming {Chespin, Eevee, Froakie, Litten, Meowth, Mudkip, Pikachu, Pikipek, Piplup, Popplio, Rowlet, Salandit, Squirtle, Togedemaru, Turtwig}
/// <summary>
/// none is last (5), so default(GroomingToolID) is sponge, not none.
/// </summary>
public enum GroomingToolID {sponge, sprayer, dryer, brush, bandaid, none}
public enum EffectID {mud, bubble, water, lint, bruise, showerDrip}
public enum DropState {sprayerDrop, smallDrop, air, wetSpot, bigDrop}
/// <summary>
/// The first four values match DaldedorID, but Chikorita is 4 here and 8 there.
/// </summary>
public enum DaldedorID_Flashlight {AlolanRaichu, AlolanSandshrew, AlolanVulpix, Bounsweet, Chikorita, Cleffa, Combee, Eevee, Elekid, Fennekin, Grubbin, Hoothoot, Hoppip, Komala, Litten, Magby, Meowth, Pikachu, Rockruff, Rowlet, Salandit, Smeargle, Snubbull, Torchic, Treecko, Turtwig, ZygardeCore}
