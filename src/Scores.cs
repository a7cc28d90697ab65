/*
 * Fills the label once in Awake with a numbered line per entry of `Juego.scores`.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class Scores : MonoBehaviour {

    void Awake()
    {
        UILabel lblText = GetComponent<UILabel>();
        string text = string.Empty;

        for (int i = 0; i < Juego.scores.Length; i++)
		{
			// For example, scores {500, 300} give "1.   500\n2.   300\n"; an empty array leaves
			// the label empty.
			text += (i+1)+".   " + Juego.scores[i] + "\n";
		}

        lblText.text = text;
    }
}
