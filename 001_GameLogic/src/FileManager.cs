using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// One built-in level pack as the pack list names it; its levels are the Resources
/// level_for_play/pack_N/packN_1 ... packN_20, N being its place in the list counted from 1.
/// </summary>
public class PlayLevelPack {
	public string packName;
	public Color color;
}

/// <summary>
/// The built-in level packs (read once from the Resources pack list level_for_play/packs) and the
/// user's level list (loaded once and shared by every screen).
/// </summary>
public class FileManager {
	static FileManager instance;
	static UserLevelsMainData _userLevelsData;

	public List<PlayLevelPack> playLevelPacks;

	public static FileManager DefaultManager {
		get {
			if (instance == null) {
				instance = new FileManager();
				TextAsset packList = (TextAsset)Resources.Load("level_for_play/packs", typeof(TextAsset));
				XmlSerializer serializer = new XmlSerializer(typeof(List<PlayLevelPack>));
				instance.playLevelPacks = (List<PlayLevelPack>)serializer.Deserialize(new StringReader(packList.text));
			}
			return instance;
		}
	}

	public static UserLevelsMainData userLevelsData {
		get {
			if (_userLevelsData == null) {
				_userLevelsData = UserLevelsMainData.Load();
			}
			return _userLevelsData;
		}
	}

	/// <summary>
	/// Drops the level from the list, deletes its level file and picture, and saves the list.
	/// </summary>
	public static void RemoveUserLevel(UserLevelData level) {
		userLevelsData.userLevels.Remove(level);
		File.Delete(level.path);
		File.Delete(level.path.Replace(".data", ".png"));
		userLevelsData.Save();
	}
}
