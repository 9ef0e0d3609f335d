using UnityEngine;

/// <summary>
/// Base of the full-screen panels.
/// </summary>
public class BasePanel : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }
}
