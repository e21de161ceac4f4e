/*
 * Shows and hides an object by scaling its transform between zero and its starting scale over
 * _FadeInOutTime seconds. Visible only requests a state change; Update then advances SCALE_IN or
 * SCALE_OUT each frame and raises _EvEndShowing or _EvEndHiding when the animation ends.
 * SetVisible jumps straight to the end state instead. Both directions share m_fTimer, so reversing
 * mid-animation continues from the current scale.
 */
using UnityEngine;

public class DialogScaleInOut : DialogInOut
{
	protected enum EState
	{

		HIDE_SCALE = 0,
		SCALE_IN,
		ACTIVE,
		SCALE_OUT

	};
	
	public					float		_FadeInOutTime			= 0.5f;

	protected				float		m_fTimer				= 0.0f;
	protected				Transform	m_COTransform			= null;
	protected				EState		m_eState				= EState.ACTIVE;
	protected				Vector3		m_vInitScale;

	public override bool	Visible
	{
		
		// Counts as visible while scaling in as well as when fully shown.
		get									{ return m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN; }
		set
		{
			if( value )
			{
			
				gameObject.SetActive( true );
				
				if( m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT )
					m_eState = EState.SCALE_IN;
			}
			
			else
			{
				
				if( m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN )
					m_eState = EState.SCALE_OUT;
			}
		}
	}

	public override bool	IsActive
	{
	
		get									{ return m_eState == EState.ACTIVE; }
	}

	/// <summary>
	/// The transform and base scale are cached first, so SetScale has them if it is reached during
	/// base.Awake.
	/// </summary>
	protected override void Awake()
	{
		m_COTransform			= transform;
		m_vInitScale			= m_COTransform.localScale;

		base.Awake();
	}

	void	Update()
	{
		switch( m_eState )
		{
		
		case EState.HIDE_SCALE: 		break;
		case EState.SCALE_IN: 			UpdateScaleIn(); break;
		case EState.ACTIVE: 			break;
		case EState.SCALE_OUT: 			UpdateScaleOut(); break;
		}
	}

	/// <summary>
	/// The timer counts down and scale = timer / fade time: with 0.5 s, 0.2 s left gives 0.4.
	/// Hiding this way leaves the object active at zero scale; only SetVisible(false) deactivates
	/// it.
	/// </summary>
	protected virtual void UpdateScaleOut()
	{
		m_fTimer -= Time.deltaTime;
		
		if( m_fTimer > 0.0f )
		{
		
			SetScale( m_fTimer / _FadeInOutTime );
		}
		
		else
		{
			
			m_fTimer = 0.0f;

			SetScale( 0.0f );

			m_eState = EState.HIDE_SCALE;
			
			if( _EvEndHiding != null ) _EvEndHiding();
		}
	}
	
	/// <summary>
	/// The timer counts up from wherever it stands, so a reversed scale-out at 0.2 s resumes
	/// scaling in from 0.4.
	/// </summary>
	protected virtual void UpdateScaleIn()
	{
		m_fTimer += Time.deltaTime;
		
		if( m_fTimer < _FadeInOutTime )
		{
		
			SetScale( m_fTimer / _FadeInOutTime );
		}
		
		else
		{
			
			m_fTimer = _FadeInOutTime;

			SetScale( 1.0f );

			m_eState = EState.ACTIVE;
			
			if( _EvEndShowing != null ) _EvEndShowing();
		}
	}

	protected virtual void SetScale( float fScale )
	{
	
		m_COTransform.localScale	= m_vInitScale * fScale;
	}
	
	public override void	SetVisible( bool bVisible )
	{
		if( bVisible )
		{
			
			SetScale( 1.0f );
			
			m_eState = EState.ACTIVE;
			
			gameObject.SetActive( true );
			
			m_fTimer = _FadeInOutTime;
		}
		
		else
		{
			
			SetScale( 0.0f ); 

			m_eState = EState.HIDE_SCALE;
			
			gameObject.SetActive( false );
			
			m_fTimer = 0.0f;
		}
	}

	/// <summary>
	/// Reads the base scale from the transform again and reapplies the current progress; the
	/// m_COTransform check skips that step before Awake has run.
	/// </summary>
	public void		UpdateInitScale()
	{
		m_vInitScale = transform.localScale;
		
		if( m_COTransform )
		{
		
			SetScale( m_fTimer / _FadeInOutTime );
		}
	}
}
