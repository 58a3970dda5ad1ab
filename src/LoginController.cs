/*
 * When the scene starts, asks LoginManager to check MK integration, passing false.
 */
using UnityEngine;

public class LoginController : MonoBehaviour
{
    private void Start()
    {
        LoginManager.instance.CheckMKIntegration(false);
    }
}
