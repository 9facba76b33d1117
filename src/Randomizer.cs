/*
 * Hands out ints, strings, colors and objects, each kind drawn from its own pool in shuffle-bag
 * fashion. Each kind keeps a possible list with everything added and a remaining list with what
 * has not been drawn this round. Random picks a random remaining entry and Next takes the first
 * one; both remove it and refill remaining from possible once it empties, so each added entry
 * comes out once per round. Random also draws again while it hits the previous value and more than
 * one entry remains. RandomIntInRange uses no pool. Empty pools return 0, null or white.
 */
using System.Collections.Generic;
using UnityEngine;

public class Randomizer {
  private List<int> possibleInts;
  private List<int> remainingInts;
  private int lastInt;
  /// <summary>
  /// This is kept apart from lastInt, so range draws and pool draws do not block each other's
  /// repeats.
  /// </summary>
  private int lastIntInRange;
  private List<string> possibleStrings;
  private List<string> remainingStrings;
  private string lastString;
	private List<Color> possibleColors;
	private List<Color> remainingColors;
	private Color lastColor;
	private List<object> possibleObjects;
	private List<object> remainingObjects;
	private object lastObject;

	public Randomizer () {
    possibleInts = new List<int>();
    remainingInts = new List<int>();
    possibleStrings = new List<string>();
    remainingStrings = new List<string>();
    possibleColors = new List<Color>();
    remainingColors = new List<Color>();
    possibleObjects = new List<object>();
    remainingObjects = new List<object>();
	}
	
	/// <summary>
	/// max is exclusive, as in Random.Range for ints. Widths of 0 or 1 return min: (3, 4) gives 3.
	/// Reversed bounds are swapped, so (4, 3) reaches Random.Range(3, 4) and also gives 3. Since
	/// lastIntInRange starts at 0, the first call without allowLast also avoids 0.
	/// </summary>
	public int RandomIntInRange (int min, int max, bool allowLast = false) {
		if (min == max || min == max - 1) {
			return min;
		}

		int a = (min <= max) ? min : max;
		int b = (min <= max) ? max : min;
		
		// choose a random int in the normal way
		int currInt = Random.Range(a, b);
		
		if (!allowLast) {
			// avoid repeating recent randomness
			int range = b - a;
			// A width of at least 2 guarantees another value exists. For (0, 3) after a last value
			// of 1, the loop draws again until it gets 0 or 2.
			while (range > 1 && (currInt == lastIntInRange)) {
				currInt = Random.Range(a, b);
			}
		}

		lastIntInRange = currInt;
		return currInt;
	}

  public void AddInt (int i) {
    possibleInts.Add(i);
    remainingInts.Add(i);
  }

  public void AddInts (int[] ints) {
    foreach (int i in ints) {
      AddInt(i);
    }
  }

  /// <summary>
  /// Adds min up to max - 1: (2, 5) adds 2, 3 and 4. Equal bounds add min once, and min &gt; max
  /// adds nothing.
  /// </summary>
  public void AddInts (int min, int max) {
    if (min == max) {
      AddInt(min);
      return;
    }

    for (int i = min; max > i; i++) {
      AddInt(i);
    }
  }

  /// <summary>
  /// List.Remove takes out only the first match, so a value added twice remains once in each list.
  /// </summary>
  public void RemoveInt (int i) {
    if (possibleInts.Contains(i)) {
      possibleInts.Remove(i);
    }
    if (remainingInts.Contains(i)) {
      remainingInts.Remove(i);
    }
  }

  public void RemoveInts (int[] ints) {
    foreach (int i in ints) {
      RemoveInt(i);
    }
  }

  public int RandomInt () {
    if (remainingInts.Count == 0) {
      return 0;
    }

    // choose a random int in the normal way
    int randIndex = Random.Range(0, remainingInts.Count);
    int currInt = remainingInts[randIndex];

    // avoid repeating recent randomness
    while (remainingInts.Count > 1 && currInt == lastInt) {
      randIndex = Random.Range(0, remainingInts.Count);
      currInt = remainingInts[randIndex];
    }
    // randIndex comes from the final draw, so the returned entry is the one removed. The refill
    // happens straight away when the pool empties, and lastInt then keeps the new round from
    // opening with the value just returned.
    remainingInts.RemoveAt(randIndex);
    RepopulateInts();
		
    lastInt = currInt;
    return currInt;
  }

  /// <summary>
  /// Follows insertion order and ignores lastInt; after a refill it starts again at the first value
  /// added.
  /// </summary>
  public int NextInt () {
    if (remainingInts.Count == 0) {
      return 0;
    }
    
    int currInt = remainingInts[0];
    remainingInts.RemoveAt(0);
    RepopulateInts();
		
    lastInt = currInt;
    return currInt;
  }

  /// <summary>
  /// The refill copies possible in order, so values removed with RemoveInt do not come back.
  /// </summary>
  private void RepopulateInts () {
    if (remainingInts.Count == 0) {
      foreach (int i in possibleInts) {
        remainingInts.Add(i);
      }
    }
  }

  /// <summary>
  /// Counts possible values, duplicates included, not the ones left this round.
  /// </summary>
  public int NumInts () {
    return possibleInts.Count;
  }



  public void AddString (string s) {
    possibleStrings.Add(s);
    remainingStrings.Add(s);
  }

  public void AddStrings (string[] strings) {
    foreach (string s in strings) {
      AddString(s);
    }
  }
  
  public void RemoveString (string s) {
    if (possibleStrings.Contains(s)) {
      possibleStrings.Remove(s);
    }
    if (remainingStrings.Contains(s)) {
      remainingStrings.Remove(s);
    }
  }
  
  public void RemoveStrings (string[] strings) {
    foreach (string s in strings) {
      RemoveString(s);
    }
  }
  
	/// <summary>
	/// Works like RandomInt. String == compares contents, so equal strings added separately count
	/// as a repeat.
	/// </summary>
	public string RandomString () {
    if (remainingStrings.Count == 0) {
      return null;
    }
    
		// choose a random string in the normal way
		int randIndex = Random.Range(0, remainingStrings.Count);
		string currString = remainingStrings[randIndex];
    
		// avoid repeating recent randomness
		while (remainingStrings.Count > 1 && currString == lastString) {
			randIndex = Random.Range(0, remainingStrings.Count);
			currString = remainingStrings[randIndex];
		}
		remainingStrings.RemoveAt(randIndex);
		RepopulateStrings();

		lastString = currString;
		return currString;
	}
  
	/// <summary>
	/// Works like NextInt and returns null on an empty pool.
	/// </summary>
	public string NextString () {
    if (remainingStrings.Count == 0) {
      return null;
    }
    
		string currString = remainingStrings[0];
		remainingStrings.RemoveAt(0);
		RepopulateStrings();

		lastString = currString;
		return currString;
	}

	private void RepopulateStrings () {
		if (remainingStrings.Count == 0) {
			foreach (string s in possibleStrings) {
				remainingStrings.Add(s);
			}
		}
	}

  public int NumStrings () {
    return possibleStrings.Count;
  }



  public void AddColor (Color c) {
    possibleColors.Add(c);
    remainingColors.Add(c);
  }
  
  public void AddColors (Color[] colors) {
    foreach (Color c in colors) {
      AddColor(c);
    }
  }
  
  public void RemoveColor (Color c) {
    if (possibleColors.Contains(c)) {
      possibleColors.Remove(c);
    }
    if (remainingColors.Contains(c)) {
      remainingColors.Remove(c);
    }
  }
  
  /// <summary>
  /// This array overload keeps the singular name, RemoveColor.
  /// </summary>
  public void RemoveColor (Color[] colors) {
    foreach (Color c in colors) {
      RemoveColor(c);
    }
  }
  
	/// <summary>
	/// lastColor starts as default(Color), clear black (0, 0, 0, 0), so the first draw also steps
	/// past that value when other colors remain.
	/// </summary>
	public Color RandomColor () {
    if (remainingColors.Count == 0) {
      return Color.white;
    }

		// choose a random Color in the normal way
		int randIndex = Random.Range(0, remainingColors.Count);
		Color currColor = remainingColors[randIndex];

		// avoid repeating recent randomness
		while (remainingColors.Count > 1 && (currColor == lastColor)) {
			randIndex = Random.Range(0, remainingColors.Count);
			currColor = remainingColors[randIndex];
		}
		remainingColors.RemoveAt(randIndex);
		RepopulateColors();

		lastColor = currColor;
		return currColor;
	}

  public Color NextColor () {
    if (remainingColors.Count == 0) {
      return Color.white;
    }
    
    Color currColor = remainingColors[0];
    remainingColors.RemoveAt(0);
    RepopulateColors();
    
    lastColor = currColor;
    return currColor;
  }
  
	private void RepopulateColors () {
		if (remainingColors.Count == 0) {
			foreach (Color c in possibleColors) {
				remainingColors.Add(c);
			}
		}
	}

  public int NumColors () {
    return possibleColors.Count;
  }

	// object methods
  public void AddObject (object o) {
    possibleObjects.Add(o);
    remainingObjects.Add(o);
  }
  
  public void AddObjects (object[] objects) {
    foreach (object o in objects) {
      AddObject(o);
    }
  }
  
  /// <summary>
  /// Contains and Remove match with Equals, whereas RandomObject's repeat check uses == on object,
  /// which compares references; two equal boxed values are removed together here but count as
  /// different there.
  /// </summary>
  public void RemoveObject (object o) {
    if (possibleObjects.Contains(o)) {
      possibleObjects.Remove(o);
    }
    if (remainingObjects.Contains(o)) {
      remainingObjects.Remove(o);
    }
  }
  
  public void RemoveObjects (object[] objects) {
    foreach (object o in objects) {
      RemoveObject(o);
    }
  }
  
	/// <summary>
	/// Works like RandomInt, using the reference comparison against lastObject.
	/// </summary>
	public object RandomObject () {
    if (remainingObjects.Count == 0) {
      return null;
    }

		// choose a random object in the normal way
		int randIndex = Random.Range(0, remainingObjects.Count);
		object currObject = remainingObjects[randIndex];

		// avoid repeating recent randomness
		while (remainingObjects.Count > 1 && (currObject == lastObject)) {
			randIndex = Random.Range(0, remainingObjects.Count);
			currObject = remainingObjects[randIndex];
		}
		remainingObjects.RemoveAt(randIndex);
		RepopulateObjects();

		lastObject = currObject;
		return currObject;
	}

  public object NextObject () {
    if (remainingObjects.Count == 0) {
      return null;
    }
    
    var currObject = remainingObjects[0];
    remainingObjects.RemoveAt(0);
    RepopulateObjects();
    
    lastObject = currObject;
    return currObject;
  }
  
	private void RepopulateObjects () {
		if (remainingObjects.Count == 0) {
			foreach (object o in possibleObjects) {
        remainingObjects.Add(o);
			}
		}
	}

  public int NumObjects () {
    return possibleObjects.Count;
  }


}
