// Global parameterless handler; shadows System.EventHandler in NetworkGameService/GameManager.
public delegate void EventHandler();
