using System;

/// <summary>
/// The hub's egg intro event: the hub hands itself to the egg, which calls ContinueEggIntro when done.
/// Apart from EventController.cs so that file builds while the hub waits for what it rests on.
/// </summary>
public partial class EventController
{
	public event Action<UIManager_Hub> OnIntroEgg;

	public void IntroEgg(UIManager_Hub hub) { if (OnIntroEgg != null) OnIntroEgg(hub); }
}
