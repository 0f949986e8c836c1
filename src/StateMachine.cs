using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// StateMachine is a simple FSM for MonoBehaviours. It is up to
// states to produce the correct transitions. Note that StateMachine
// is not thread-safe.
public class StateMachine : MonoBehaviour
{
    // The state we were in before the current one.
    [SerializeField]
    private GameState previousState;
    // The state we are currently in.
    [SerializeField]
    private GameState currentState;
    // Used as a lock on updating the current state synchronously.
    private readonly object syncLock = new object();
    // A queue of conditional transitions that describe the new state we are to transition into next.
    private readonly Queue<List<ConditionalTransition>> pendingTransitions = new Queue<List<ConditionalTransition>>();

    // A dictionary mapping states to their valid transitions.
    private Dictionary<GameState, HashSet<GameState>> validTransitions = new Dictionary<GameState, HashSet<GameState>>();
    // A dictionary mapping states to the handlers that we invoke when the state machine
    // transcends into that state.
    private Dictionary<GameState, StateEntryHandler> stateEntryHandlers = new Dictionary<GameState, StateEntryHandler>();

    /// <summary>
    /// Key is the source state; the value is the set of allowed targets. Any in a set allows every
    /// target. A state with no key accepts no transition at all.
    /// </summary>
    private void Start()
    {
        // The machine starts in GameStarted, which can only move on to NotConnected, LoggedIn,
        // Disconnected (a first connection that fails) or UnlockingPack.
        previousState = GameState.GameStarted;
        currentState = GameState.GameStarted;

        // Dictionary.Add throws on a duplicate key, so each state may appear only once.
        validTransitions.Add(GameState.Disconnected, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.ChallengeCanceled, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.ChallengeDeclined, new HashSet<GameState> { GameState.SendingChallenge, GameState.StartingMatch, GameState.MatchResumed, GameState.MatchEnded, GameState.WaitingForMatch, GameState.Disconnected});
        validTransitions.Add(GameState.ChallengeClicked, new HashSet<GameState> { GameState.StartingMatch, GameState.MatchEnded});
        validTransitions.Add(GameState.SendingChallenge, new HashSet<GameState> {GameState.ChallengeAccepted, GameState.StartingBotMatch, GameState.Disconnected, GameState.ChallengeCanceled });
        validTransitions.Add(GameState.SendingRandomChallenge, new HashSet<GameState> {GameState.ChallengeAccepted, GameState.Disconnected });
        validTransitions.Add(GameState.WaitingForMatch, new HashSet<GameState> {GameState.StartingMatch, GameState.Disconnected, GameState.MatchEnded });
        validTransitions.Add(GameState.ChallengeTimedOut, new HashSet<GameState> {GameState.NotConnected, GameState.Disconnected });
        validTransitions.Add(GameState.ChallengeAccepted, new HashSet<GameState> {GameState.StartingMatch, GameState.RoundStart, GameState.Disconnected });

        validTransitions.Add(GameState.RoundStart, new HashSet<GameState> {GameState.RoundInProgress, GameState.WaitingForPlayer, GameState.WaitingForOpponent, GameState.Answered, GameState.MatchEnded, GameState.Disconnected, GameState.MatchResumed});
        validTransitions.Add(GameState.StartingMatch, new HashSet<GameState> {GameState.RoundInProgress, GameState.WaitingForPlayer, GameState.WaitingForOpponent, GameState.MatchEnded, GameState.Disconnected, GameState.MatchForfeited, GameState.RoundStart, GameState.MatchResumed, GameState.Answered});
        validTransitions.Add(GameState.RoundInProgress, new HashSet<GameState> {GameState.WaitingForPlayer, GameState.Answered, GameState.MatchEnded, GameState.Disconnected, GameState.MatchResumed, GameState.RoundStart});
        // Answered may move to itself, and each such move runs its entry handler again.
        validTransitions.Add(GameState.Answered, new HashSet<GameState> {GameState.Answered, GameState.MatchEnded, GameState.Disconnected, GameState.MatchResumed, GameState.RoundStart, GameState.NotConnected, GameState.LoggedIn});
        validTransitions.Add(GameState.WaitingForPlayer, new HashSet<GameState> {GameState.Answered, GameState.MatchEnded, GameState.Disconnected, GameState.MatchResumed, GameState.RoundStart});
        validTransitions.Add(GameState.WaitingForOpponent, new HashSet<GameState> {GameState.Answered, GameState.MatchEnded, GameState.Disconnected, GameState.MatchResumed, GameState.RoundStart});
        validTransitions.Add(GameState.MatchResumed, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.ClockTimedOut, new HashSet<GameState> {GameState.RoundStart, GameState.MatchEnded, GameState.Disconnected, GameState.NotConnected});

        validTransitions.Add(GameState.MatchEnded, new HashSet<GameState> { GameState.StartingMatch, GameState.RoundStart, GameState.RoundInProgress, GameState.WaitingForPlayer, GameState.WaitingForOpponent, GameState.Answered, GameState.NotConnected });
        validTransitions.Add(GameState.NotConnected, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.LoggedIn, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.UnlockingPack, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.GameStarted, new HashSet<GameState> { GameState.NotConnected, GameState.LoggedIn, GameState.Disconnected, GameState.UnlockingPack});

        validTransitions.Add(GameState.MatchForfeited, new HashSet<GameState> { GameState.Any});
        validTransitions.Add(GameState.StartingBotMatch, new HashSet<GameState> { GameState.Any});
    }

    // Returns the current state, synchronously.
    public GameState GetState()
    {
        lock (syncLock)
        {
            return currentState;
        }
    }

    // Returns the previous state, synchronously.
    public GameState GetPreviousState()
    {
        lock (syncLock)
        {
            return previousState;
        }
    }

    // Checks if the current state is |state|, synchronously.
    public bool IsState(GameState state, out GameState cur)
    {
        lock (syncLock)
        {
            cur = currentState;
            return currentState == state;
        }
    }

    // Associates a StateEntryHandler with some 'state' to be executed 
    // when we transcend into 'state'.
    public void AddHandler(GameState state, StateEntryHandler handler)
    {
        // Add throws if the state already has a handler: one handler per state.
        this.stateEntryHandlers.Add(state, handler);
    }

    // Schedules a new state to transition to in the future.
    public void Transition(GameState newState)
    {
        // Any as the if-state makes this apply whatever state is current when the step is
        // processed.
        Transition(new List<ConditionalTransition>{new ConditionalTransition(GameState.Any, newState)});
    }

    /// <summary>
    /// Each list counts as one step. Steps are applied in queue order during Update, not at the
    /// time of this call.
    /// </summary>
    public void Transition(List<ConditionalTransition> conditionalTransitions)
    {
        GameState tmp;
        // Queue a pending transition to run during the next
        // call of Update().
        lock (syncLock)
        {
            // The state logged here is the one at queue time. It may differ by the time the step
            // is applied.
            tmp = currentState;
            pendingTransitions.Enqueue(conditionalTransitions);
        }
        CustomDebug.Log("Queued transition from " + tmp + " to " + ConditionalTransition.ListToString(conditionalTransitions));
    }

    public void Update()
    {
        // Loop through all pending transitions to see if they
        // are valid transitions from the current state.
        while (this.pendingTransitions.Count > 0)
        {
            var conditionalTransitions = this.pendingTransitions.Dequeue();
            HashSet<GameState> validNextStates;

            ConditionalTransition finalTransition = null;

            if (this.validTransitions.TryGetValue(currentState, out validNextStates))
            {
                // Check if any of the transitions from this state are valid ones
                foreach (var conditionalTransition in conditionalTransitions)
                {
                    GameState thenState = conditionalTransition.GetThenState();
                    // Only the first entry whose ifState matches decides.
                    if (currentState == conditionalTransition.GetIfState() || conditionalTransition.GetIfState() == GameState.Any)
                    {
                        if (validNextStates.Contains(thenState) || validNextStates.Contains(GameState.Any))
                        {
                            CustomDebug.Log("Transition from state " + currentState + " to state " + thenState + " is valid");
                            DebugPanel.WriteState(thenState.ToString(), true);
                            this.previousState = currentState;
                            this.currentState = thenState;
                            finalTransition = conditionalTransition;
                            HelpDeskWrapper.Track("STATE: " + thenState.ToString());
                            break;
                        }
                        else
                        {
                            DebugPanel.WriteState(thenState.ToString(), false);
                            CustomDebug.LogWarning("Transition from state " + currentState + " to state " + thenState + " is invalid!");
                            // Returning here drops this step. Steps still queued wait for the next
                            // Update.
                            return;
                        }
                    }
                }
                // No entry matched the current state, so this step is dropped and Update returns.
                if (finalTransition == null)
                {
                    CustomDebug.LogWarning("No conditional transition from state " + currentState + " found!");
                    return;
                }
            }
            else
            {
                CustomDebug.LogWarning("No transitions from state " + currentState + " defined!");
                return;
            }

            // Trigger OnEnter event handlers, if any were previously added.
            if (finalTransition != null)
            {
                GameState thenState = finalTransition.GetThenState();
                StateEntryHandler handler;
                // The handler runs after currentState has changed. A transition it queues is
                // processed in this same loop.
                if (this.stateEntryHandlers.TryGetValue(thenState, out handler))
                {
                    handler();
                }
            }
        }
    }
}
