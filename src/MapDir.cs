/// <summary>
/// Four directions stored as a byte, counterclockwise from Right (0) to Down (3).
/// </summary>
public enum MapDir : byte{
	Right,
	Up,
	Left,
	Down,
}
