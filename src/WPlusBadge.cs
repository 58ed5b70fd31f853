/*
 * Component whose hooks are empty and whose GetNumber always returns 0.
 */
using UnityEngine;

public class WPlusBadge : MonoBehaviour {

    public WPlusBadge()
    {

    }

	void Start () {
    }

    void OnGUI()
    {
    }
    public int GetNumber()
    {
        return 0;
    }
}
