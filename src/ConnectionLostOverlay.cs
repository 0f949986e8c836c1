/*
 * Lets the player close or retry after the connection drops. On enable one of two panels is shown
 * depending on Accessor.Data.connectionLost. Close disconnects and returns to the main menu.
 * Reconnect reacts to the most relevant error's type and then closes the overlay.
 */
using UnityEngine;

public class ConnectionLostOverlay : OverlayBaseController
{
    public GameObject connectionLostPanel;
    public GameObject timeOutPanel;

    private void OnEnable()
    {
        // kind of ugly, but complex logic should probably not go into the state machine ...
        if (Accessor.Data.connectionLost)
        {
            timeOutPanel.SetActive(true);
            connectionLostPanel.SetActive(false);
        }
        else
        {
            timeOutPanel.SetActive(false);
            connectionLostPanel.SetActive(true);
        }
    }

    public void ClickClose()
    {
        // Closing first runs any OnNextClose handler before the music trigger, disconnect and
        // screen change.
        CloseSelf();
        SendMessageUpwards("FireTrigger", "Music/Explore");
        Accessor.GameService.Disconnect(false);
        Accessor.ScreenViewManager.Show<MainMenuScreenController>();
    }

    public void ClickReconnect()
    {
        CustomDebug.Log("Retrying after connection lost" + 
                        (Accessor.Data.gameError == null ? string.Empty : " due to " + 
                            Accessor.Data.gameError));
        
        // If there's a new error, use that
        GameError error = 
            Accessor.Data.gameError != null ? 
            Accessor.Data.gameError : 
            (Accessor.GameService.LastError != null ? Accessor.GameService.LastError : null);
        
        if (error == null)
        {
            CustomDebug.Log("No error; not sure what to do");
        }
        else
        {
            switch (error.ErrorType)
            {
                case GameError.Types.HTTP_ERROR:
                    CustomDebug.Log("HTTP error; returning to previous state");
                    // For HTTP errors the state machine goes back to its previous state.
                    SendMessageUpwards("StateMachineTransitionToPrevious");
                    break;
                case GameError.Types.WS_ERROR:
                    CustomDebug.Log("WebSocket error; attempting to reconnect");
                    // For WebSocket errors a new connection is started and the connecting overlay
                    // is shown.
                    Accessor.GameService.Connect();
                    SendMessageUpwards("ShowConnectingOverlay");
                    break;
                default:
                    CustomDebug.Log("Unhandled error type: " + error.ErrorType);
                    break;
            }
        }

        // The overlay closes in every case, including when no error was found or the error type is
        // not handled.
        CloseSelf();
    }
}
