using UnityEngine;

/// <summary>
/// Marks a text whose bounds are limited; the app only ever removes it.
/// </summary>
public class TextBoundsLimiter : MonoBehaviour
{
}
