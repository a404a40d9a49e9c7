using UnityEngine;

/// <summary>
/// The level editor's save script, as far as the menus use it: the actions that the level-code
/// service understands. Loading a level by its code is action 1.
/// </summary>
public class SaveAMap : MonoBehaviour
{
	public enum Action
	{
		DELETE = 2
	}
}
