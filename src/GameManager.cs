using CSharpCompiler;
using Microsoft.CSharp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Singleton&lt;GameManager&gt; provides the shared instance. This class adds only the loadFromUI
/// flag.
/// </summary>
public class GameManager : Singleton<GameManager>
{

	public bool loadFromUI = true;

	// Use this for initialization
	void Start()
	{				
		
	}

	// Update is called once per frame
	void Update()
	{

	}

}
