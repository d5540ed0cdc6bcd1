using UnityEngine.UI;

public class MyButton : Button
{
	/// <summary>
	/// Shows the button pressed (a computer player's choice) without invoking onClick.
	/// </summary>
	public void ShowDownImg()
	{
		DoStateTransition(SelectionState.Pressed, true);
	}
}
