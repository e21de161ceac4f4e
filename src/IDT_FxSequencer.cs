using System;
using UnityEngine;

/// <summary>
/// Switches effect objects on one after another: each step's object is activated _Delay seconds
/// after the previous step. The sequence starts over whenever the object is enabled, and
/// ResetSequence starts it over at once.
/// </summary>
public class IDT_FxSequencer : MonoBehaviour
{
	[Serializable]
	public class FxStep
	{
		public GameObject	_Fx;
		public float		_Delay;
	}

	public FxStep[] _Steps;

	int m_nStep = 0;

	void OnEnable()
	{
		ResetSequence();
	}

	/// <summary>
	/// Switches every step's object off and runs the sequence from its first step.
	/// </summary>
	public void ResetSequence()
	{
		CancelInvoke("NextStep");

		for(int i = 0; i < _Steps.Length; i++)
		{
			if(_Steps[i]._Fx != null)
			{
				_Steps[i]._Fx.SetActive(false);
			}
		}

		m_nStep = 0;
		if(_Steps.Length > 0)
		{
			Invoke("NextStep", _Steps[0]._Delay);
		}
	}

	void NextStep()
	{
		if(_Steps[m_nStep]._Fx != null)
		{
			_Steps[m_nStep]._Fx.SetActive(true);
		}

		m_nStep++;
		if(m_nStep < _Steps.Length)
		{
			Invoke("NextStep", _Steps[m_nStep]._Delay);
		}
	}
}
