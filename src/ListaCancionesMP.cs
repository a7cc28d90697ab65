/*
 * Holds two Cancion arrays, cAmateur and cPro, set in the Inspector, with no logic of its own.
 */
using UnityEngine;

public class ListaCancionesMP : MonoBehaviour 
{
	public Cancion[] cAmateur;
	public Cancion[] cPro;
}
