/*
 * Holds a skin choice, Green, Red or Blue, set on each object in the Inspector.
 */
using UnityEngine;

public class InfoSkin : MonoBehaviour
{
	public enum Skin{Green, Red, Blue}
	public Skin skinName;
}
