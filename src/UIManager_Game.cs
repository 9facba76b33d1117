/// <summary>
/// Base of the game screens (Feeding, Flashlight, Playground, Stars, Tunes); the flow is the
/// UIManager's.
/// </summary>
public class UIManager_Game : UIManager
{
}
