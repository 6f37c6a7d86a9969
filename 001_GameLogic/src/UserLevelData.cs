using UnityEngine;

/// <summary>
/// One level of the user's list: its name, its level file (the picture lies beside it as .png),
/// whether it was downloaded, and its sharing state; levelCode stays empty until it is shared.
/// </summary>
public class UserLevelData {
	public string name = string.Empty;
	public string path = string.Empty;
	public string levelCode = string.Empty;
	public bool downloaded;
	public bool shareEnable;
	public bool isShared;
}
