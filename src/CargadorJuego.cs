/*
 * Runs the startup sequence. Awake can wipe all prefs. Start then saves the samples if none are
 * stored and loads five scores plus the skin, volume, vibrate and low-performance settings into
 * the Juego statics. Finally it waits for the calibrator before loading the loading scene. Scores
 * are strings kept under score1 to score5, and guardarScores writes them back under the same keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CargadorJuego : MonoBehaviour {

	private const string claveSamplePP = "samples";
    public const string claveSkin = "skinSelected";
    public const string claveVolMusic = "volumen_general";
    public const string claveVibrate = "vibrate";
    public const string claveLowPerformance = "low_performance";
    public const string calveScore1 = "score1";
    public const string calveScore2 = "score2";
    public const string calveScore3 = "score3";
    public const string calveScore4 = "score4";
    public const string calveScore5 = "score5";

    public Calibrador calibrador;
    List<Sample> samples = new List<Sample>();
    public bool resetPlayerPrefOnAwake;

    void Awake() {
        if (resetPlayerPrefOnAwake) PlayerPrefs.DeleteAll();
    }

    void Start () {
        Debug.Log("Android");
        string samplesString = PlayerPrefs.GetString(claveSamplePP);
        // GetString returns an empty string for a missing key, so the first run stores every
        // sample.
        if ( samplesString == string.Empty )
        {
            Singletone<GuardarSamples>.instance.guardarTodosLosSamples();
        }

        cargarScoresGuardados();
        int skin = PlayerPrefs.GetInt(claveSkin);
        // Only 1 (Red) and 2 (Blue) are mapped. Any other stored value, including the default 0,
        // leaves Juego.skin as it was.
        switch (skin)
        {
            case 1: Juego.skin = InfoSkin.Skin.Red; break;
            case 2: Juego.skin = InfoSkin.Skin.Blue; break;
        }

        if (PlayerPrefs.HasKey(claveVolMusic)) Juego.volumen = PlayerPrefs.GetFloat(claveVolMusic);
        // These settings are stored as bool text and read back negated: a stored "True" gives
        // false. bool.Parse throws on any other text.
        if (PlayerPrefs.HasKey(claveVibrate)) Juego.vibrate = !bool.Parse(PlayerPrefs.GetString(claveVibrate));
        if (PlayerPrefs.HasKey(claveLowPerformance)) Juego.lowPerformance = !bool.Parse(PlayerPrefs.GetString(claveLowPerformance));
        else Juego.lowPerformance = false;
        StartCoroutine(irAMenuPpal());
    }

    /// <summary>
    /// Polls the calibrator every half second. Start passes no argument, so after calibration only
    /// one frame passes before the scene loads, rather than 2 seconds.
    /// </summary>
    IEnumerator irAMenuPpal(bool esperar = false)
    {
        while (calibrador.estaCalibrando()) 
            yield return new WaitForSeconds(.5f);
        
        if (esperar) yield return new WaitForSeconds(2);
        else yield return null;
        Application.LoadLevel("0.LoadingAssests");
    }

    void cargarScoresGuardados() {
        Debug.Log(PlayerPrefs.GetString(calveScore1));
        string scoreCancion1 = "0", scoreCancion2 = "0", scoreCancion3 = "0", scoreCancion4 = "0", scoreCancion5 = "0";
        string score;
        // Each key that is missing or empty leaves that song's score as "0".
        if ((score = PlayerPrefs.GetString(calveScore1)) != string.Empty) {
            scoreCancion1 = score;
        }
        if ((score = PlayerPrefs.GetString(calveScore2)) != string.Empty) {
            scoreCancion2 = score;
        }
        if ((score = PlayerPrefs.GetString(calveScore3)) != string.Empty) {
            scoreCancion3 = score;
        }
        if ((score = PlayerPrefs.GetString(calveScore4)) != string.Empty) {
            scoreCancion4 = score;
        }
        if ((score = PlayerPrefs.GetString(calveScore5)) != string.Empty) {
            scoreCancion5 = score;
        }
        Juego.scores = new string[5] {scoreCancion1, scoreCancion2, scoreCancion3, scoreCancion4, scoreCancion5 };
    }

    /// <summary>
    /// Juego.scores needs at least five entries, or an index exception is thrown. The keys match
    /// those read by cargarScoresGuardados.
    /// </summary>
    public static void guardarScores() { 
        PlayerPrefs.SetString(calveScore1, Juego.scores[0].ToString());
        PlayerPrefs.SetString(calveScore2, Juego.scores[1].ToString());
        PlayerPrefs.SetString(calveScore3, Juego.scores[2].ToString());
        PlayerPrefs.SetString(calveScore4, Juego.scores[3].ToString());
        PlayerPrefs.SetString(calveScore5, Juego.scores[4].ToString());
    }

}
