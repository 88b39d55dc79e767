using System.Collections.Generic;
using UnityEngine;

public class CameraController : Singleton<CameraController>
{
    public List<GameObject> listDestroy;
    public Animator anim;
    public Camera mainCamera;
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// Fires the camera animator's result trigger; anim is taken from this object in Start.
    /// </summary>
    public void CameraResult()
    {
        anim.SetTrigger("result");
    }
}
