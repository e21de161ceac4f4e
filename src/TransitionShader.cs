/*
 * Over _TransitionTime seconds, raises the _Transition float on the renderer's material from 0 to
 * 1, then swaps in _TargetMaterial and disables the component so Update stops.
 */
using UnityEngine;

public class TransitionShader : MonoBehaviour
{
    public Material _TargetMaterial;
    public float _TransitionTime;

    private float timer;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        var transition = Mathf.InverseLerp(0, _TransitionTime, timer);

        renderer.material.SetFloat("_Transition", transition);

        timer += Time.deltaTime;

        if (timer > _TransitionTime)
        {
            renderer.material = _TargetMaterial;
            enabled = false;
        }
    }
}
