/*
 * Shows a text popup, keeps it up for _TimeActive seconds after its show finishes, hides it, and
 * destroys the GameObject when hiding ends.
 */
using UnityEngine;
using System.Collections;

public class TextPopUp : MonoBehaviour {
    public DialogInOut _DialogInOut;
    public TextMesh _Text;
    public float _TimeActive = 2f;

    public void SetText(string strText){
        _Text.text = strText;
    }

    void Start(){
        _DialogInOut.Visible = true;
        // The handlers are added after Visible is set, so they only catch an end-of-show raised
        // after that call.
        _DialogInOut._EvEndShowing += EvEndShowing;
        _DialogInOut._EvEndHiding += EvEndHiding;
    }

    void EvEndShowing(){
        StartCoroutine(UpdateActive());
    }

    IEnumerator UpdateActive(){
        yield return new WaitForSeconds(_TimeActive);
        _DialogInOut.Visible = false;
    }

    void EvEndHiding(){
        Destroy(gameObject);
    }
}
