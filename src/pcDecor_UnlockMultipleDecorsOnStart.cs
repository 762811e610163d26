using UnityEngine;

// Component to assist debugging that will unlock multiple decors from IDs in a text field, for faster debugging
public class pcDecor_UnlockMultipleDecorsOnStart : MonoBehaviour
{

    [Multiline] public string _DecorIDs;

    private void Start() {
        pcDecorManager decorManager = FindFirstObjectByType<pcDecorManager>();
        // One ID per line. Blank lines are still passed through, as empty IDs.
        string[] splitString = _DecorIDs.Split('\n', System.StringSplitOptions.None);
        foreach (var s in splitString) {
            // Trimming also removes '\r' from Windows line endings, so IDs match.
            string idTrimmed = s.Trim().ToLower();
            decorManager.UnlockDecor(idTrimmed);
        }
    }
}
