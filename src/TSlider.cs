using UnityEngine;

public class TSlider : TDialogComponent {
	protected float m_fValue = -1f;
	protected float m_fPrevValue = -1f;
	
	/// <summary>
	/// Equal values compare with m_fPrevValue, not m_fValue, so setting the current value again
	/// shifts it into PrevValue.
	/// </summary>
	public virtual float Value{
		set{
			if(value !=m_fPrevValue){
				m_fPrevValue   = m_fValue;
				m_fValue       = value;
			}	
		}
		
		get{
			return m_fValue;
		}
	}
	
	public virtual float PrevValue {
		get{return m_fPrevValue;}
		set{m_fPrevValue = value;}
	}
}
