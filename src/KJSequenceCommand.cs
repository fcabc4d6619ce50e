/// <summary>
/// A step queued in KJSequencer. It holds either a delegate that receives the command itself or a
/// parameterless one, and Execute calls whichever is set. Delay, priority and lockSequence tell the
/// sequencer when to run it and whether to wait afterwards. A locking command later calls Unlock,
/// which fires the sequencer's callback only once.
/// </summary>
public class KJSequenceCommand : KJCommand
{
    public int id;
    public float delay;
    public bool lockSequence;
    public int priority = 1;

    private KJ.SeqComDelegate onExecute;
    private KJ.VoidDelegate onVoidExecute;
    private KJ.VoidDelegate onUnlock;

    public KJSequenceCommand(KJ.SeqComDelegate onExecute)
    {
        this.onExecute = onExecute;
    }

    public KJSequenceCommand(KJ.VoidDelegate onVoidExecute = null)
    {
        this.onVoidExecute = onVoidExecute;
    }

    public void SetUnlockSequence(KJ.VoidDelegate onUnlock)
    {
        this.onUnlock = onUnlock;
    }

    public override void Execute()
    {
        if (onExecute != null)
        {
            onExecute(this);
        }
        if (onVoidExecute != null)
        {
            onVoidExecute();
        }
    }

    public void Unlock()
    {
        if (onUnlock != null)
        {
            onUnlock();
            onUnlock = null;
        }
    }
}
