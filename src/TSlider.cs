/*
 * Dialog component holding a float and the value it had before the last change; both start at -1.
 */
using UnityEngine;

public class TSlider : TDialogComponent {
	protected float m_fValue = -1f;
	protected float m_fPrevValue = -1f;
	
	public virtual float Value{
		set{
			// Assigning an equal value leaves PrevValue alone.
			if(value !=m_fValue){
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
