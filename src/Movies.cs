using UnityEngine;

public class Movies : MonoBehaviour
{
    // The licence check's result: 2 lets the game go on, anything else stops it.
    public static void ProcessVerizonCheck(int result)
    {
        if (result != 2)
        {
            Debug.LogError("Licence check failed: " + result);
            Application.Quit();
        }
    }
}
