using System;

// Runs steps one after another: each step gets a callback to call when it has finished (it may finish in a later
// frame, e.g. after a batch of the Instantiator); then the next step starts. Starts at once.
public class CodeSequencer
{
    private readonly Action<Action>[] steps;
    private int current = -1;

    public bool IsFinished { get; private set; }

    public CodeSequencer(params Action<Action>[] steps)
    {
        this.steps = steps ?? new Action<Action>[0];
        Next();
    }

    private void Next()
    {
        current++;
        if (current >= steps.Length)
        {
            IsFinished = true;
            return;
        }
        int step = current;
        bool called = false;
        Action<Action> action = steps[step];
        if (action == null)
        {
            Next();
            return;
        }
        action(() =>
        {
            if (called) return; // a step that reports twice does not skip the next one
            called = true;
            Next();
        });
    }
}
