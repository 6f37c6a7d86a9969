/*
 * With ExecuteInEditMode, Update also runs in the editor. While process is set, each frame loads
 * the map file, overwrites its mirror and prism balances with the counts, and saves it in place.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelEditorManager : MonoBehaviour 
{

    public string folder = "/Users/devuser/Documents/dorrevex.com/Refraction/Assets/Resources";
    public string filePath;
    public bool process = false;
    public int mirrorCount = -1;
    public int prismCount = -1;

    void Update()
    {
        Process();
    }

    void Process()
    {
        // Nothing here clears process, so the rewrite repeats every frame until it is unchecked.
        if (!process) return;
        
        // The folder is joined to filePath by plain concatenation, so filePath must begin with a
        // separator.
        string prefix = folder;
        if(System.IO.File.Exists(prefix + filePath))
        {
            GameMapSaveLoad q = GameMapSaveLoad.Load(prefix + filePath);
            q.mirrorBalance = mirrorCount;
            q.prismBalance = prismCount;
            q.Save(prefix + filePath);
            Debug.Log("map saved to: " + filePath.ToString());
        }
        else
        {
            Debug.Log("file not exists " + Random.Range(0,100));
            return;
        }


    }
}
