/*
 * Two-frame flip-book: every _TimeBtwFrames seconds it swaps the texture x offset between 0 and
 * 0.5, switching between the two halves of the texture. Enabling or disabling the component starts
 * or stops the swapping.
 */
using UnityEngine;

public class TutorialTouchScreen : MonoBehaviour
{
    #region Member Fields
    public bool _PlayOnAwake = true;
    public float _TimeBtwFrames = 0.5f;

    private float m_fTimer;
    private bool m_bOver = true;
    private Renderer m_CORenderer;
    #endregion

    #region Member Properties
    #endregion

    #region Unity
    void Awake()
    {
        m_CORenderer = renderer;
        // With _PlayOnAwake false, Update does not run until StartAnim enables it.
        enabled = _PlayOnAwake;
    }
    void Update()
    {
        m_fTimer += Time.deltaTime;

        if (m_fTimer >= _TimeBtwFrames)
        {
            m_bOver = !m_bOver;
            // Reset to 0 rather than reduced by _TimeBtwFrames, so time past the threshold is
            // dropped.
            m_fTimer = 0f;
            if(m_bOver)
            {
                m_CORenderer.material.SetTextureOffset("_MainTex", Vector2.zero);
            }
            else
            {
                m_CORenderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f,0f));
            }
        }
    }
    #endregion

    #region Functions
    #endregion

    #region Public Functions
    public void StartAnim()
    {
        // Restarts on the first frame with a full interval before the next swap.
        m_CORenderer.material.SetTextureOffset("_MainTex", Vector2.zero);
        m_bOver = true;
        m_fTimer = 0;
        enabled = true;
    }

    public void StopAnim(bool bHide)
    {
        enabled = false;
        // The object stays active when bHide is true and is deactivated when it is false.
        gameObject.SetActive(bHide);
    }
    public void StopAnimAndDestroy()
    {
        enabled = false;
        Destroy(gameObject);
    }
    #endregion

}
