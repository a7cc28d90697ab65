/*
 * Builds the song selection list, one item per index. Each item gets the amateur song's title and
 * hands the amateur and pro Cancion to the two difficulty buttons, using the single-player or
 * multiplayer button type chosen by Juego.isMultiplayer2. It also hides lock overlays for unlocked
 * indices and sets or hides the star badges from saved scores. cAmateur and cPro are paired by
 * index, and the items are parented to this grid and laid out at the end.
 */
using UnityEngine;

public class GenerarListaCanciones : MonoBehaviour
{
    public const string NAME_TITULO = "titulo";
    public const string NAME_BTN_AMATEUR = "btnAmateur";
    public const string NAME_BTN_PRO    = "btnPro";
    /// <summary>
    /// Songs unlocked when no unlocks are saved; see the bound in unlockSongs.
    /// </summary>
    public const int DESBLOQ_DEFAULT = 2;
    public Transform itemCancion;
    public Cancion[] cAmateur;
    public Cancion[] cPro;

    void Start()
    {
        

        // A length mismatch is only logged. The loop still follows cAmateur, so a shorter cPro
        // throws an index error when its buttons are filled.
        if (cAmateur.Length != cPro.Length)
        {
            Debug.LogError("El numero de canciones en version amateur no coincide con el numero de canciones pro");
        }

        for (int i = 0; i != cAmateur.Length; i++)
        {
            Transform aux = Instantiate(itemCancion) as Transform;

            UILabel[] labels = aux.GetComponentsInChildren<UILabel>();
            foreach (UILabel l in labels)
            {
                // Only the first label named "titulo" gets the text.
                if (l.name == NAME_TITULO) 
                {
                    l.text = cAmateur[i].titulo;
                    break;
                }
            }

            if (!Juego.isMultiplayer2)
            {
                BotonDificultadCancion[] botones = aux.GetComponentsInChildren<BotonDificultadCancion>();
                foreach (BotonDificultadCancion b in botones)
                {
                    if (b.name == NAME_BTN_AMATEUR)
                    {
                        b.cancion = cAmateur[i];
                    }
                    else if (b.name == NAME_BTN_PRO)
                    {
                        b.cancion = cPro[i];
                    }
                }

            }
            else
            {
                Debug.Log("Is Multiplayer.");

                BotonDificultadCancionMP[] botones = aux.GetComponentsInChildren<BotonDificultadCancionMP>();
                foreach (BotonDificultadCancionMP b in botones)
                {
                    if (b.name == NAME_BTN_AMATEUR)
                    {
                        b.cancion = cAmateur[i];
                    }
                    else if (b.name == NAME_BTN_PRO)
                    {
                        b.cancion = cPro[i];
                    }
                }
            }
            
            unlockSongs(aux, i);

            // Score keys are "savedSong" + amateur title + "P" or "A". For a song titled Intro
            // they are savedSongIntroP and savedSongIntroA. Both keys use the amateur title.
            string savedSong = "savedSong" + cAmateur[i].titulo + "P";
            string difficult = "P";
            setStarsInList(aux, savedSong, difficult);

            savedSong = "savedSong" + cAmateur[i].titulo + "A";
            difficult = "A";
            setStarsInList(aux, savedSong, difficult);

            // Parenting keeps the world transform, so the local scale is reset to one afterwards
            // to undo the grid's scaling.
            aux.transform.parent = this.gameObject.transform;
            aux.transform.localScale = Vector3.one;
        }
        this.gameObject.GetComponent<UIGrid>().Reposition();
    }

    private void unlockSongs(Transform aux, int i)
    {
        SongLocked[] daLocks = aux.GetComponentsInChildren<SongLocked>();
        // A missing or empty key still splits into one element, so the bound below starts at
        // DESBLOQ_DEFAULT. Example: "a:b" gives 2 parts and a bound of 2+2-1 = 3, so indices 0 to
        // 2 lose their lock overlays.
        string[] lockedSongs = PlayerPrefs.GetString("lockedSongs").Split(':');
        foreach (SongLocked sl in daLocks)
            if (i < DESBLOQ_DEFAULT + lockedSongs.Length - 1)
                sl.gameObject.SetActive(false);
    }

    private void setStarsInList(Transform aux, string key, string difficult)
    {
        StarsScore[] stars = aux.GetComponentsInChildren<StarsScore>();
        Debug.Log(key);
        if (PlayerPrefs.HasKey(key))
        {

            Debug.Log("LEEEEE");
            Debug.Log("CONTENIDO EN PLAYER PREF:" + PlayerPrefs.GetString(key));
            // The stored value is split on '.', and the piece count picks the sprite. Example:
            // "x.y" gives 2 pieces and so "estrellas 02". Only counts 1 to 3 change the sprite;
            // any other count leaves it as it is.
            string[] pepito = PlayerPrefs.GetString(key).Split('.');

            Debug.Log(pepito[0]);

            foreach (StarsScore s in stars)
            {
                // Only badges whose difficult string matches this call's "P" or "A" are touched.
                if (s.difficult == difficult)
                {
                    Debug.Log("difficlt");
                    if (pepito.Length >= 1 && pepito.Length <= 3)
                    {
                        UISprite usp = s.GetComponentInChildren<UISprite>();
                        Debug.Log("SETEADO estrellas 0" + pepito.Length);
                        usp.spriteName = "estrellas 0" + pepito.Length;
                    }
                }
            }
        }
        else
        {
            // With no saved score for this difficulty, its badges are hidden.
            foreach (StarsScore s in stars)
            {
                if (s.difficult == difficult)
                {
                    s.gameObject.SetActive(false);
                }
            }
        }

    }

}
