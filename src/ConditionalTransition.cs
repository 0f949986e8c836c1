/*
 * Pairs a required source state with a target state to form one candidate move for the state
 * machine, and ListToString joins several of them as "source => target" separated by commas for
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ConditionalTransition
{
    private GameState ifState;
    private GameState thenState;

    public ConditionalTransition(GameState ifState, GameState thenState)
    {
        this.ifState = ifState;
        this.thenState = thenState;
    }

    public static String ListToString(List<ConditionalTransition> transitions)
    {
        return String.Join(", ", transitions.Select(t => t.ToString()).ToArray());
    }

    public GameState GetIfState()
    {
        return this.ifState;
    }

    public GameState GetThenState()
    {
        return this.thenState;
    }

    public override String ToString()
    {
        return this.ifState + " => " + this.thenState;
    }
}
