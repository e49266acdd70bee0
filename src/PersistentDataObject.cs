/*
 * Holds typed key-value parameters in memory as a singleton that survives scene loads; nothing
 * here writes them to disk.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersistentDataObject : MonoBehaviour 
{

	public static PersistentDataObject instance;

	private Dictionary<BOOL_PARAMS, bool> boolDictionary;
	private Dictionary<INT_PARAMS, int> intDictionary;
	private Dictionary<STRING_PARAMS, string> stringDictionary;
	private FTUE_STEP_NAME currentStep;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			boolDictionary = new Dictionary<BOOL_PARAMS, bool>();
			intDictionary = new Dictionary<INT_PARAMS, int>();
			stringDictionary = new Dictionary<STRING_PARAMS, string>();
		}
		else
			Destroy(gameObject);
	}

	public void SetBool(BOOL_PARAMS key, bool value){
		boolDictionary[key] = value;
	}

	public bool GetBool(BOOL_PARAMS key){
		// Throws KeyNotFoundException if the key was never set, as with every getter here.
		return boolDictionary[key];
	}

	public void SetInt(INT_PARAMS key, int value){
		intDictionary[key] = value;
	}

	public int GetInt(INT_PARAMS key){
		return intDictionary[key];
	}

	public void SetString(STRING_PARAMS key, string value){
		stringDictionary[key] = value;
	}

	public string GetString(STRING_PARAMS key){
		return stringDictionary[key];
	}

	/// <summary>
	/// Records the step in three places: the field returned by GetFtueStep, its numeric value and
	/// its name.
	/// </summary>
	public void SetFtueStep(FTUE_STEP_NAME step){
		currentStep = step;

		intDictionary[INT_PARAMS.ftueStepNumber] = (int)step;
		stringDictionary[STRING_PARAMS.ftueStepName] = step.ToString();

	}

	public FTUE_STEP_NAME GetFtueStep(){
		return currentStep;
	}
}
