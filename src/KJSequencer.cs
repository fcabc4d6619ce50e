/*
 * Runs queued KJSequenceCommands one at a time from the front of a list, spacing them by each
 * command's delay through a KJTime timer. Add places a command by priority and Insert puts it
 * next. With autoStart, both then call Resolve, which schedules the front command if the sequencer
 * is Ready and not mid-execution. Execute runs the front command and removes it, then either goes
 * idle or resolves the next one. A command marked lockSequence leaves the sequencer Locked until
 * it calls its own Unlock.
 */
using System.Collections.Generic;

public class KJSequencer
{
    private List<KJSequenceCommand> commandList;
    private string name = "Unnamed Sequencer";
    private bool autoStart = true;
    private bool forceStartFirst = true;
    private State state;
    private bool isMidExecution;

    /// <summary>
    /// With autoStart false, adding commands never starts them; Resolve must be called from
    /// outside.
    /// </summary>
    public KJSequencer(string name, bool autoStart = true, bool forceStartFirst = false)
    {
        this.name = name;
        this.autoStart = autoStart;
        this.forceStartFirst = forceStartFirst;
        commandList = new List<KJSequenceCommand>();
    }

    /// <summary>
    /// Passing a VoidDelegate selects the parameterless command constructor, so commands added this
    /// way cannot call Unlock and should not lock.
    /// </summary>
    public KJSequenceCommand Add(KJ.VoidDelegate onExecute, float delay = 0.35f, int priority = 1)
    {
        KJSequenceCommand sequenceCommand = new KJSequenceCommand(onExecute);
        sequenceCommand.delay = delay;
        sequenceCommand.priority = priority;
        return Add(sequenceCommand);
    }

    public KJSequenceCommand Add(KJ.SeqComDelegate seqComDelegate, float delay = 0.35f, bool lockSequence = false, int priority = 1)
    {
        KJSequenceCommand sequenceCommand = new KJSequenceCommand(seqComDelegate);
        sequenceCommand.delay = delay;
        sequenceCommand.lockSequence = lockSequence;
        sequenceCommand.priority = priority;
        return Add(sequenceCommand);
    }
    
    public KJSequenceCommand Add(KJSequenceCommand sequenceCommand)
    {
        // Equal priorities go after existing ones: for queued priorities [1, 1, 2], a new
        // priority-1 command gets index 2, just before the 2.
        int index = AddIndexForPriority(sequenceCommand.priority);
        return InjectAt(sequenceCommand, index);
    }

    public KJSequenceCommand Insert(KJ.SeqComDelegate seqComDelegate, float delay = 0.35f, bool lockSequence = false)
    {
        KJSequenceCommand sequenceCommand = new KJSequenceCommand(seqComDelegate);
        sequenceCommand.delay = delay;
        sequenceCommand.lockSequence = lockSequence;
        return Insert(sequenceCommand);
    }

    public KJSequenceCommand Insert(KJSequenceCommand sequenceCommand)
    {
        // While a command runs it is still at index 0, because it is removed only after it
        // returns; index 1 puts the new command right after it and ahead of everything else.
        // Priority is ignored here.
        return InjectAt(sequenceCommand, isMidExecution? 1 : 0);
    }

    private KJSequenceCommand InjectAt(KJSequenceCommand sequenceCommand, int index)
    {
        commandList.Insert(index, sequenceCommand);
        if (autoStart)
        {
            Resolve();
        }
        return sequenceCommand;
    }
     
    public void Resolve()
    {
        KJSequenceCommand command = null;
        // Setting Resolving stops later Adds from scheduling the timer again while it waits for
        // the current delay.
        if (state == State.Ready && !isMidExecution && (command = CurrentCommand) != null)
        {
            state = State.Resolving;
            float delay = command.delay;
            if (delay == 0)
            {
                // A zero delay runs the command at once; any pending Execute timer is removed
                // first so it cannot fire the next command as well.
                KJTime.Remove(Execute);
                Execute();
            }
            else
            {
                // Delegates made from the same method and target are equal, so this reuses one
                // KJTime entry and resets it to the new delay. With repeatCount 0 it keeps firing
                // every delay until removed, so Execute removes it when it locks or when the list
                // is empty.
                KJTime.Add(Execute, delay);
            }
        }
    }

    private void Execute()
    {
        KJSequenceCommand command = null;
        if ((command = CurrentCommand) != null)
        {
            // A locking command gets Unlock as its callback and the timer stops, so nothing else
            // runs until the command calls Unlock.
            if (command.lockSequence)
            {
                state = State.Locked;
                command.SetUnlockSequence(Unlock);
                KJTime.Remove(Execute);
            }
            // While this flag is set, Insert and Add called from inside the command place new
            // commands behind index 0, and Resolve will not start another command.
            isMidExecution = true;
            command.Execute();
            // Removes index 0 on the assumption that it is still the executed command; Insert and
            // AddIndexForPriority keep new commands off index 0 while mid-execution.
            commandList.RemoveAt(0);
            isMidExecution = false;
        }
        if (commandList.Count == 0 && state != State.Locked)
        {
            state = State.Ready;
            KJTime.Remove(Execute);
        }
        else if (state != State.Locked)
        {
            // Unlock sets Ready and calls Resolve, which schedules the next command with its own
            // delay.
            Unlock();
        }
    }

    public void Pause()
    {

    }

    public void Resume()
    {

    }

    /// <summary>
    /// Stops the timer and empties the queue; a command that is still locked can later call Unlock,
    /// which then finds nothing to run.
    /// </summary>
    public void Clear()
    {
        KJTime.Remove(Execute);
        state = State.Ready;
        commandList.Clear();
    }

    private void Unlock()
    {
        state = State.Ready;
        Resolve();
    }

    private enum State { Ready, Resolving, Locked }

    /// <summary>
    /// Returns null when the queue is empty, which ends Resolve and Execute.
    /// </summary>
    public KJSequenceCommand CurrentCommand
    {
        get
        {
            if (commandList.Count == 0)
            {
                return null;
            }
            return commandList[0];
        }
    }

    /// <summary>
    /// Returns the first index whose priority is strictly higher, or the end of the list. Index 0
    /// is skipped while it holds the running command: mid-execution with [running p2, p3], a new p1
    /// goes to index 1.
    /// </summary>
    public int AddIndexForPriority(int priority)
    {
        KJSequenceCommand kCommand = null;
        for (int i = 0; i < commandList.Count; i++)
        {
            kCommand = commandList[i];
            if (kCommand.priority > priority)
            {
                if (!(i == 0 && isMidExecution))
                {
                    return i;
                }
            }
        }
        return commandList.Count;
    }
}
