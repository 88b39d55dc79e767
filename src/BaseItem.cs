using UnityEngine;

/// <summary>
/// Empty base for items; subclasses override Awake, Start and Update as needed.
/// </summary>
public class BaseItem : MonoBehaviour
{
    protected virtual void Awake()
    {

    }

    // Use this for initialization
    protected virtual void Start()
    {
    }

    // Update is called once per frame
    protected virtual void Update()
    {
    }
}
