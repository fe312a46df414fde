/*
 * Anything SaveGameSystem saves under a key: it hands over its state as a string and takes it back
 * with the version of the save it came from.
 */
public interface ISaveGameDataHandler
{
    string GetSaveGameData();

    void LoadSaveGameData(int versionNumber, string dataString);
}
