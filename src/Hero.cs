/*
 * Holds inspector-assigned references to the LED materials, the game panels and the rating and
 * combo sprites; its own Start and Update do nothing.
 */
using UnityEngine;

public class Hero : Singletone<Hero> 
{
	public Material materialLedNormal;
	public Material materialLedIluminado;
	public UIPanel pnlPausa;
	public UIPanel pnlFinPartida;
	public UIPanel pnlGameOver;
	public UIPanel pnlPlayer2;
	public UISprite lblPerfect;
	public UISprite lblGood;
	public UISprite lblBad;
	public UISprite lblComboX2;
	public UISprite lblComboX10;

    void Start() 
	{	

	}

    void Update() 
	{

	}
}
