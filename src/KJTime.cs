/*
 * A singleton MonoBehaviour, created on first use on a GameObject that persists across scenes,
 * that drives timers every frame. It keeps one TimeSpace per TimeSpaceType, each with its own
 * pause flag and a scale that eases toward a target, giving each space its own DeltaTime. Add
 * calls a delegate every frame or every N seconds, and Flash alternates two delegates a set number
 * of times. Both are stored in dictionaries keyed by delegate, so registering the same delegate
 * again restarts its entry. Update walks list copies of those dictionaries, rebuilt after a
 * frame's callbacks whenever mustCalibrate is set; removal stops an entry at once through its
 * isActive flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KJTime : MonoBehaviour
{
    /// <summary>
    /// Holds one TimeSpace per enum value; all of them are created in Initialize.
    /// </summary>
    private Dictionary<TimeSpaceType, TimeSpace> timeSpaces;
    private TimeSpace gameTimeSpace;

    private static GameObject parentObject;
    /// <summary>
    /// Set by every add and remove call so Update rebuilds timeList and flashList from the
    /// dictionaries.
    /// </summary>
    private static bool mustCalibrate = false;
    private static KJTime _Singleton;
    /// <summary>
    /// Every static method goes through this, so any timer call creates the "KJ Time" object.
    /// Unity's bool check on a destroyed object is also false, so a destroyed singleton is
    /// replaced.
    /// </summary>
    public static KJTime Singleton
    {
        get
        {
            if (!_Singleton)
            {
                parentObject = new GameObject("KJ Time");
                DontDestroyOnLoad(parentObject);
                _Singleton = parentObject.AddComponent<KJTime>();
                // Initialize must run before Update, which reads timeSpaces; it is called right
                // after the component is added.
                _Singleton.Initialize();
            }
            return _Singleton;
        }
    }

    private List<TimerPair> timeList = new List<TimerPair>();
    private Dictionary<KJ.VoidDelegate, TimerPair> timeDictionary = new Dictionary<KJ.VoidDelegate, TimerPair>();
    private List<FlashPair> flashList = new List<FlashPair>();
    private Dictionary<KJ.VoidDelegate, FlashPair> flashDictionary = new Dictionary<KJ.VoidDelegate, FlashPair>();

    private void Update()
    {
        foreach (TimeSpace timeSpace in timeSpaces.Values)
        {
            timeSpace.Update();
        }
        // Callbacks change the dictionaries, not these lists, and the lists are rebuilt only
        // afterwards, so the lists being walked are not altered during the walk.
        timeList.ForEach(p => { p.Update(); });
        flashList.ForEach(p => { p.Update(); });
        if (mustCalibrate)
        {
            CalibrateList();
        }
    }

    private void CalibrateList()
    {
        // Order follows dictionary enumeration, so the order timers fire in within a frame is not
        // tied to the order they were added.
        timeList = new List<TimerPair>(Singleton.timeDictionary.Values);
        flashList = new List<FlashPair>(Singleton.flashDictionary.Values);
    }

    private void Initialize()
    {
        timeSpaces = new Dictionary<TimeSpaceType, TimeSpace>();
        // Creates one space each for Game, UI, System and Net.
        foreach (TimeSpaceType timeSpaceType in Enum.GetValues(typeof(TimeSpaceType)))
        {
            timeSpaces.Add(timeSpaceType, new TimeSpace());
        }
        gameTimeSpace = timeSpaces[TimeSpaceType.Game];
        // Runs one Update so each space has a DeltaTime before the first frame.
        Update();
    }

    /// <summary>
    /// Only sets a target; the space's scale eases toward it over later frames.
    /// </summary>
    public static void SetTimeScale(TimeSpaceType timeSpaceType, float targetScale = 1f, float scaleChangeFactor = 15f)
    {
        TimeSpace timeSpace = Singleton.timeSpaces[timeSpaceType];
        timeSpace.SetTimeScaleTarget(targetScale, scaleChangeFactor);
    }

    /// <summary>
    /// A paused space reports a DeltaTime of 0, and its timers and flashes skip their updates
    /// entirely, including per-frame timers.
    /// </summary>
    public static void Pause(TimeSpaceType timeSpaceType = TimeSpaceType.Game)
    {
        TimeSpace timeSpace = Singleton.timeSpaces[timeSpaceType];
        timeSpace.Pause();
    }

    public static void PauseAll()
    {
        foreach (TimeSpace timeSpace in Singleton.timeSpaces.Values)
        {
            timeSpace.Pause();
        }
    }

    public static void Resume(TimeSpaceType timeSpaceType = TimeSpaceType.Game)
    {
        TimeSpace timeSpace = Singleton.timeSpaces[timeSpaceType];
        timeSpace.Resume();
    }

    public static void ResumeAll()
    {
        foreach (TimeSpace timeSpace in Singleton.timeSpaces.Values)
        {
            timeSpace.Resume();
        }
    }

    public static bool IsPausedFor(TimeSpaceType timeSpaceType)
    {
        return Singleton.timeSpaces[timeSpaceType].IsPaused;
    }

    public static TimeSpace GetTimeSpaceOf(TimeSpaceType timeSpaceType)
    {
        return Singleton.timeSpaces[timeSpaceType];
    }

    /// <summary>
    /// Reports only the Game space's DeltaTime.
    /// </summary>
    public static float DeltaTime
    {
        get { return Singleton.gameTimeSpace.DeltaTime; }
    }

    public class TimeSpace
    {
        private float currentScale = 1f;
        private float targetScale = 1f;
        /// <summary>
        /// Stays 2 until SetTimeScaleTarget sets it; that method's default is 15.
        /// </summary>
        private float scaleChangeFactor = 2f;

        public bool IsPaused { get; private set; }
        public float DeltaTime { get; private set; }

        public void Update()
        {
            // Moves a fixed fraction of the remaining gap each frame: from 1 toward 0 with factor
            // 15 and smoothDeltaTime 0.02, the scale goes 0.7, 0.49 and so on, then snaps once
            // within 0.01. When factor times smoothDeltaTime exceeds 1, a step overshoots the
            // target.
            if (currentScale != targetScale)
            {
                float dif = targetScale - currentScale;
                float absDif = dif < 0 ? -dif : dif;
                if (absDif < 0.01f)
                {
                    currentScale = targetScale;
                }
                else
                {
                    currentScale += dif * scaleChangeFactor * Time.smoothDeltaTime;
                }
            }
            // Pausing zeroes the reported delta, but the scale above keeps easing.
            DeltaTime = IsPaused ? 0f : currentScale * Time.smoothDeltaTime;
        }

        public void SetTimeScaleTarget(float targetScale = 1f, float scaleChangeFactor = 15f)
        {
            this.targetScale = targetScale;
            this.scaleChangeFactor = scaleChangeFactor;
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }
    }

    /// <summary>
    /// Reusing an existing pair re-initializes its space, origin, gap and repeat count and resets
    /// its counters. Two Adds of the same instance method therefore replace one another instead of
    /// stacking. originObject is what RemoveFromObject matches against.
    /// </summary>
    public static void Add(TimeSpaceType timeSpaceType, KJ.VoidDelegate timeDelegate, GameObject originObject, float gapInSeconds = 0f, int repeatCount = 0)
    {
        TimerPair timerPair = null;
        if (Singleton.timeDictionary.ContainsKey(timeDelegate))
        {
            timerPair = Singleton.timeDictionary[timeDelegate];
        }
        else
        {
            timerPair = new TimerPair();
            Singleton.timeDictionary.Add(timeDelegate, timerPair);
            // A new pair is not in timeList until the lists are rebuilt, so it first ticks on the
            // next frame.
            mustCalibrate = true;
        }
        timerPair.Initialize(GetTimeSpaceOf(timeSpaceType), timeDelegate, originObject, gapInSeconds, repeatCount);
    }

    public static void Add(KJ.VoidDelegate timeDelegate, float gapInSeconds = 0f, int repeatCount = 0)
    {
        // Uses the Game space and KJTime's own GameObject as origin, so RemoveFromObject called
        // with a caller's object does not remove these.
        Add(TimeSpaceType.Game, timeDelegate, Singleton.gameObject, gapInSeconds, repeatCount);
    }

    public static void Add(TimeSpaceType timeSpaceType, KJ.VoidDelegate timeDelegate, float gapInSeconds = 0f, int repeatCount = 0)
    {
        Add(timeSpaceType, timeDelegate, Singleton.gameObject, gapInSeconds, repeatCount);
    }

    /// <summary>
    /// This is a delcaration for an object that will alternate in between two functions with a variable gap in seconds between switches and a definable length in alternations/switches.
    /// </summary>
    /// <param name="flashOn">The delegate holding the logic for the alternating 'on' state.</param>
    /// <param name="flashOff">The delegate holding the logic for the alterating 'off' state.</param>
    /// <param name="originObject">The object that is associated with this flash timer</param>
    /// <param name="gap">The gap of time between each alteration in seconds.</param>
    /// <param name="timesToFlash">The length of alternations that will occur.</param>
    /// <param name="onComplete">The delegate holding the logic for when the timer has ended.</param>
    public static void Flash(TimeSpaceType timeSpaceType, KJ.VoidDelegate flashOn, KJ.VoidDelegate flashOff, GameObject originObject, float gap = 0.15f, int timesToFlash = 3, KJ.VoidDelegate onComplete = null)
    {
        // Keyed by flashOn; FlashPair.Initialize calls flashOn immediately, so the first on-phase
        // starts at registration.
        FlashPair flashPair = null;
        if (Singleton.flashDictionary.ContainsKey(flashOn))
        {
            flashPair = Singleton.flashDictionary[flashOn];
        }
        else
        {
            flashPair = new FlashPair();
            mustCalibrate = true;
            Singleton.flashDictionary.Add(flashOn, flashPair);
        }
        flashPair.Initialize(GetTimeSpaceOf(timeSpaceType), flashOn, flashOff, originObject, gap, timesToFlash, onComplete);
    }

    public static void Flash(KJ.VoidDelegate flashOn, KJ.VoidDelegate flashOff, float gap = 0.15f, int timesToFlash = 3, KJ.VoidDelegate onComplete = null)
    {
        Flash(TimeSpaceType.Game, flashOn, flashOff, Singleton.gameObject, gap, timesToFlash, onComplete);
    }

    public static void Flash(TimeSpaceType timeSpaceType, KJ.VoidDelegate flashOn, KJ.VoidDelegate flashOff, float gap = 0.15f, int timesToFlash = 3, KJ.VoidDelegate onComplete = null)
    {
        Flash(timeSpaceType, flashOn, flashOff, Singleton.gameObject, gap, timesToFlash, onComplete);
    }

    /// <summary>
    /// Searches timers first, then flashes. Removing a flash also calls its flashOff, leaving the
    /// target off even if it was mid-flash. An unknown delegate removes nothing but still sets
    /// mustCalibrate.
    /// </summary>
    public static void Remove(KJ.VoidDelegate timerDelegate)
    {
        if (Singleton.timeDictionary.ContainsKey(timerDelegate))
        {
            Singleton.timeDictionary[timerDelegate].isActive = false;
            Singleton.timeDictionary.Remove(timerDelegate);
        }
        else if (Singleton.flashDictionary.ContainsKey(timerDelegate))
        {
            Singleton.flashDictionary[timerDelegate].isActive = false;
            Singleton.flashDictionary[timerDelegate].FlashOff();
            Singleton.flashDictionary.Remove(timerDelegate);
        }
        mustCalibrate = true;
    }

    /// <summary>
    /// Expects the key to be present, otherwise the dictionary throws KeyNotFoundException; the
    /// pairs call this only while isActive, which is cleared whenever an entry is removed.
    /// </summary>
    private static void RemoveTimerDirect(KJ.VoidDelegate timerDelegate)
    {
        Singleton.timeDictionary[timerDelegate].isActive = false;
        Singleton.timeDictionary.Remove(timerDelegate);
        mustCalibrate = true;
    }

    private static void RemoveFlashDirect(KJ.VoidDelegate timerDelegate)
    {
        Singleton.flashDictionary[timerDelegate].isActive = false;
        Singleton.flashDictionary[timerDelegate].FlashOff();
        Singleton.flashDictionary.Remove(timerDelegate);
        mustCalibrate = true;
    }

    /// <summary>
    /// Rebuilds the lists first so entries added this frame are included; matching pairs then
    /// remove themselves from the dictionaries while only the lists are walked.
    /// </summary>
    public static void RemoveFromObject(GameObject referenceObject)
    {
        Singleton.CalibrateList();
        Singleton.timeList.ForEach(p => { p.CheckAndRemove(referenceObject); });
        Singleton.flashList.ForEach(p => { p.CheckAndRemove(referenceObject); });
        mustCalibrate = true;
    }

    /// <summary>
    /// Calls flashOff for every active flash, whether or not it is currently on. The lists are
    /// replaced directly, so no rebuild flag is needed.
    /// </summary>
    public static void RemoveAll()
    {
        Singleton.timeList.ForEach(p => { p.isActive = false; });
        Singleton.flashList.ForEach(p => { if (p.isActive) { p.FlashOff(); } p.isActive = false; });

        Singleton.timeDictionary.Clear();
        Singleton.timeList = new List<TimerPair>();
        Singleton.flashList = new List<FlashPair>();
        Singleton.flashDictionary.Clear();
    }

    /// <summary>
    /// The first rebuild brings in entries added this frame; the second drops the ones just
    /// removed.
    /// </summary>
    public static void RemoveGameTimers()
    {
        Singleton.CalibrateList();
        TimeSpace gameTimeSpace = Singleton.timeSpaces[TimeSpaceType.Game];
        Singleton.timeList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(gameTimeSpace); });
        Singleton.flashList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(gameTimeSpace); });
        Singleton.CalibrateList();
    }

    public static void RemoveGameAndUITimers()
    {
        Singleton.CalibrateList();
        TimeSpace gameTimeSpace = Singleton.timeSpaces[TimeSpaceType.Game];
        TimeSpace uiTimeSpace = Singleton.timeSpaces[TimeSpaceType.UI];
        Singleton.timeList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(gameTimeSpace); });
        Singleton.flashList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(gameTimeSpace); });
        Singleton.timeList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(uiTimeSpace); });
        Singleton.flashList.ForEach(p => { p.CheckAndRemoveIfTimeSpace(uiTimeSpace); });
        Singleton.CalibrateList();
    }

    /// <summary>
    /// Takes a snapshot of timers only, not flashes, read from the list, so entries added since the
    /// last rebuild are absent.
    /// </summary>
    public List<TimeInfo> TimeInfoList
    {
        get
        {
            List<TimeInfo> temporaryList = new List<TimeInfo>();
            foreach (TimerPair timerPair in timeList)
            {
                temporaryList.Add(timerPair.TimeInfo);
            }
            return temporaryList;
        }
    }


    public class TimeInfo
    {
        public string baseObject = string.Empty;
        public string methodName = string.Empty;
        public float timeGap;
    }

    private class TimerPair
    {
        private TimeSpace timeSpace;
        private KJ.VoidDelegate timeDelegate;
        private GameObject originObject;
        private float maxGapInSeconds = 1;
        private int maxRepeatCount;
        private float currentGapInSeconds;
        private int currentRepeatCount;
        private bool isFrameUpdate;

        public bool isActive;

        public void Initialize(TimeSpace timeSpace, KJ.VoidDelegate timeDelegate, GameObject originObject, float gapInSeconds, int repeatCount)
        {
            this.timeSpace = timeSpace;
            this.timeDelegate = timeDelegate;
            this.originObject = originObject;
            maxGapInSeconds = gapInSeconds;
            maxRepeatCount = repeatCount;
            isActive = true;
            // A zero gap makes the timer call its delegate every unpaused frame with no repeat
            // counting, so it never ends by itself.
            isFrameUpdate = maxGapInSeconds == 0;
            currentRepeatCount = 0;
            currentGapInSeconds = 0f;
        }

        public void CheckAndRemove(GameObject referenceObject)
        {
            if (originObject == referenceObject)
            {
                if (isActive)
                {
                    RemoveTimerDirect(timeDelegate);
                }
            }
        }

        public void CheckAndRemoveIfTimeSpace(TimeSpace timeSpace)
        {
            if (this.timeSpace == timeSpace)
            {
                if (isActive)
                {
                    RemoveTimerDirect(timeDelegate);
                }
            }
        }

        public TimeInfo TimeInfo
        {
            get
            {
                TimeInfo timeInfo = new TimeInfo();
                if (originObject != null)
                {
                    timeInfo.baseObject = originObject.name;
                }
                timeInfo.methodName = timeDelegate.Method.Name;
                timeInfo.timeGap = maxGapInSeconds;
                return timeInfo;
            }
        }

        public void Update()
        {
            if (!isActive || timeSpace.IsPaused)
            {
                return;
            }
            if (isFrameUpdate)
            {
                timeDelegate();
            }
            else
            {
                // Leftover time past the gap is dropped when the counter resets to 0: with a 0.5 s
                // gap and 0.2 s frames, calls come at 0.6 s, 1.2 s and so on.
                currentGapInSeconds += timeSpace.DeltaTime;
                if (currentGapInSeconds >= maxGapInSeconds)
                {
                    timeDelegate();
                    currentGapInSeconds = 0f;
                    currentRepeatCount++;
                    // With repeatCount 3 the delegate runs three times and the timer removes
                    // itself. With 0 or less, the count is already 1 after the first call, so it
                    // never matches and the timer repeats until removed.
                    if (currentRepeatCount == maxRepeatCount)
                    {
                        // The delegate may already have removed this timer; without this check,
                        // RemoveTimerDirect would throw on the missing key.
                        if (isActive)
                        {
                            RemoveTimerDirect(timeDelegate);
                        }
                    }
                }
            }
        }
    }

    private class FlashPair
    {
        private TimeSpace timeSpace;
        private KJ.VoidDelegate flashOn;
        private KJ.VoidDelegate flashOff;
        private KJ.VoidDelegate onComplete;
        private GameObject originObject;
        private float maxGapInSeconds = 1;
        private int timesToFlash;
        private int timesFlashed;
        private float currentGapInSeconds;
        /// <summary>
        /// True when the last call was flashOn, so the next Flash calls flashOff.
        /// </summary>
        private bool hasFlashedOn;

        public bool isActive;

        public void Initialize(TimeSpace timeSpace, KJ.VoidDelegate flashOn, KJ.VoidDelegate flashOff, GameObject originObject, float gap = 0.15f, int timesToFlash = 3, KJ.VoidDelegate onComplete = null)
        {
            this.timeSpace = timeSpace;
            this.flashOn = flashOn;
            this.flashOff = flashOff;
            this.onComplete = onComplete;
            this.originObject = originObject;
            this.timesToFlash = timesToFlash;
            timesFlashed = 0;
            currentGapInSeconds = 0f;
            maxGapInSeconds = gap;
            hasFlashedOn = false;
            isActive = true;
            // The first flashOn runs here, so timesFlashed is already 1 before any time passes.
            Flash();
        }

        public void CheckAndRemove(GameObject referenceObject)
        {
            if (originObject == referenceObject)
            {
                if (isActive)
                {
                    RemoveFlashDirect(flashOn);
                }
            }
        }

        public void CheckAndRemoveIfTimeSpace(TimeSpace timeSpace)
        {
            if (this.timeSpace == timeSpace)
            {
                if (isActive)
                {
                    RemoveFlashDirect(flashOn);
                }
            }
        }

        public void Update()
        {
            if (!isActive || timeSpace.IsPaused)
            {
                return;
            }
            currentGapInSeconds += timeSpace.DeltaTime;
            if (currentGapInSeconds >= maxGapInSeconds)
            {
                currentGapInSeconds = 0f;
                Flash();
            }
        }

        public void FlashOff()
        {
            flashOff();
        }

        /// <summary>
        /// With timesToFlash 3 and gap 0.15: on at 0 s, off at 0.15 s, on at 0.3 s, off at 0.45 s,
        /// on at 0.6 s, and off at 0.75 s, when the count of 3 matches and the flash completes.
        /// With 0 or less it never matches and flashes until removed.
        /// </summary>
        private void Flash()
        {
            if (!hasFlashedOn)
            {
                flashOn();
                hasFlashedOn = true;
                timesFlashed++;
            }
            else
            {
                flashOff();
                hasFlashedOn = false;
                if (timesFlashed == timesToFlash)
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                    // RemoveFlashDirect calls flashOff again, so the off delegate runs twice in a
                    // row at completion and must tolerate that; if onComplete already removed the
                    // flash, this step is skipped.
                    if (isActive)
                    {
                        RemoveFlashDirect(flashOn);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Initialize creates one TimeSpace for each of these values.
    /// </summary>
    public enum TimeSpaceType
    {
        Game,
        UI,
        System,
        Net
    }
}
