using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// The user's own and downloaded levels. The list is kept as one file in the user-levels folder
/// under Application.persistentDataPath, beside the levels' .data and .png files.
/// </summary>
public class UserLevelsMainData {
	public List<UserLevelData> userLevels = new List<UserLevelData>();

	static XmlSerializer serializer = new XmlSerializer(typeof(UserLevelsMainData));

	public static string GetDirectory() {
		string directory = Path.Combine(Application.persistentDataPath, "UserLevels");
		Directory.CreateDirectory(directory);
		return directory;
	}

	static string ListPath() {
		return Path.Combine(GetDirectory(), "userLevels.xml");
	}

	public void Save() {
		using (StreamWriter writer = new StreamWriter(ListPath())) {
			serializer.Serialize(writer, this);
		}
	}

	/// <summary>
	/// The saved list, or an empty one when nothing was saved yet.
	/// </summary>
	public static UserLevelsMainData Load() {
		if (!File.Exists(ListPath())) {
			return new UserLevelsMainData();
		}
		using (StreamReader reader = new StreamReader(ListPath())) {
			return (UserLevelsMainData)serializer.Deserialize(reader);
		}
	}
}
