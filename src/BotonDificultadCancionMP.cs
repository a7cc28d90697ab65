using UnityEngine;

/// <summary>
/// Online song button: selects the song and creates a two-player room named after
/// PhotonManager.roomName, carrying the song's name in "cancion" for Reproductor.
/// </summary>
public class BotonDificultadCancionMP : MonoBehaviour {

    public Cancion cancion;

    void OnPress(bool isPressed)
    {
        if (enabled && !isPressed)
        {
            Juego.showLoading();
            GameObject sonidoMenu = GameObject.Find("SonidoMenu");
            if (sonidoMenu != null)
                if (sonidoMenu.audio.isPlaying) {
                    sonidoMenu.audio.Stop();
                }
            Juego.cancionSeleccionada = cancion;

            PhotonManager photonMngr = GameObject.Find("_PhotonMngr").GetComponent<PhotonManager>();
            ExitGames.Client.Photon.Hashtable propiedades = new ExitGames.Client.Photon.Hashtable();
            propiedades["cancion"] = cancion.name;
            RoomOptions opciones = new RoomOptions();
            opciones.maxPlayers = 2;
            opciones.customRoomProperties = propiedades;
            PhotonNetwork.CreateRoom(photonMngr.roomName, opciones, null);
        }
    }
}
