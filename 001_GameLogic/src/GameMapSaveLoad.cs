using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// A level as it is stored: the fixed pieces, the solution (hintMap, hintLines) and the mirror and
/// prism stock (-1 is unlimited). One XML text serves the level files, the built-in levels and the
/// levels sent to and from the server.
/// </summary>
public class GameMapSaveLoad {
	public List<ShemeComponentXMLData> map = new List<ShemeComponentXMLData>();
	public List<ShemeComponentXMLData> hintMap = new List<ShemeComponentXMLData>();
	public List<LaserLineXMLData> hintLines = new List<LaserLineXMLData>();
	public int mirrorBalance = -1;
	public int prismBalance = -1;

	static XmlSerializer serializer = new XmlSerializer(typeof(GameMapSaveLoad));

	public void Save(string path) {
		File.WriteAllText(path, ToText());
	}

	public static GameMapSaveLoad Load(string path) {
		return LoadFromEncryptedString(File.ReadAllText(path));
	}

	public static string LoadToEncryptedString(string path) {
		return File.ReadAllText(path);
	}

	public static GameMapSaveLoad LoadFromEncryptedString(string levelText) {
		using (StringReader reader = new StringReader(levelText)) {
			return (GameMapSaveLoad)serializer.Deserialize(reader);
		}
	}

	string ToText() {
		using (StringWriter writer = new Utf8StringWriter()) {
			serializer.Serialize(writer, this);
			return writer.ToString();
		}
	}

	/// <summary>
	/// The text is kept in UTF-8, so its XML declaration says so.
	/// </summary>
	class Utf8StringWriter : StringWriter {
		public override Encoding Encoding {
			get { return Encoding.UTF8; }
		}
	}
}
