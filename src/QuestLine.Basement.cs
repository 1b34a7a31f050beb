/*
 * Runs the basement level. It advances the two objectives and scales a post-processing volume and
 * an FMOD parameter by how close the camera is to the kill triggers of live ghosts. It also spawns
 * and hides the Tinky shadow. SetCheckpoint takes a snapshot of the player's pose, the ghosts'
 * dead flags, the triggers' enabled flags and the shadow's state. RestartFromCheckpointRoutine
 * plays a death sound, waits for an FMOD callback to report that it started, waits for the death
 * screamer to end, and then puts the snapshot back. Every static method works through the instance
 * set in Awake.
 */
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using STR;
using STR.Quests;
using SysaNex;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using EVENT_CALLBACK = FMOD.Studio.EVENT_CALLBACK;
using STOP_MODE = FMOD.Studio.STOP_MODE;

public class BasementQuestLine : MonoBehaviour
{
	/// <summary>
	/// Holds the most recently awoken component; the static methods fail until one has run Awake.
	/// </summary>
	public static BasementQuestLine instance;

    /// <summary>
    /// The FMOD callback sets value to 1 when the death sound starts; RestartFromCheckpointRoutine
    /// resets it to 0 and polls it.
    /// </summary>
    private class DeathSoundSyncSemaphore
    {
        public int value;
    }
    DeathSoundSyncSemaphore deathSemaphore;
    GCHandle deathSemaphoreHandle;
    
    enum BasementObjectives
    {
        FindParts,
        Leave
    }
    [SerializeField] private ShadowAI _shadow;
    [SerializeField] private PostProcessVolume _poTriggerEffects;
    [SerializeField] private FMODUnity.EventReference _poEffectsSoundRef;
    [SerializeField] private FMODUnity.EventReference _deathSoundRef;
    private EventInstance poEffects;
    private EventInstance deathSound;
    private EVENT_CALLBACK deathSoundCallback;
    [MinMax(0f, 20f)] [SerializeField] private FloatRange _poEffectsRange = new FloatRange(0.2f, 4f);
    
    [Space(10)] 
    [SerializeField] private ExcelElement _findPartsObjective;
    [SerializeField] private ExcelElement _leaveObjective;

    [SerializeField] private GameObject _bunny;
    [SerializeField] private PoPropHuntGhost[] _ghosts;

    Vector3 playerSavedPosition;
    Quaternion playerSavedRotation;

    bool savedIsTinkyActive;
    Vector3 savedTinkyPosition;
    Quaternion savedTinkyRotation;

    [System.Serializable]
    struct PoTriggersData {
	    public ClawyEvilGhost ghost;
	    public bool dead;
    }

    [System.Serializable]
    struct CheckpointTriggersData {
	    public MonoBehaviour trigger;
	    public bool enabled;
    }
    /// <summary>
    /// Created in Awake and filled in Start. Each entry pairs an object with its state at the last
    /// checkpoint, and that state is false until SetCheckpoint runs.
    /// </summary>
    ManagedUnsafeList<PoTriggersData> poGhosts = null;
    ManagedUnsafeList<CheckpointTriggersData> componentEnabledStates = null;
    private void Awake()
    {
	    instance = this;
	    poGhosts = new ManagedUnsafeList<PoTriggersData>(128);
	    componentEnabledStates = new ManagedUnsafeList<CheckpointTriggersData>(128);

	    poEffects = FMODUnity.RuntimeManager.CreateInstance(_poEffectsSoundRef);
	    poEffects.start();

	    // Create a sync semaphore and store it in a GC handle to prevent it from being
	    // garbage collected early.  This object will be passed to the event as user data
	    // and used to communicate between the callback and the main script flow.  Manually
	    // releasing the GC handle is required.
	    deathSemaphore = new DeathSoundSyncSemaphore();
	    deathSemaphoreHandle = GCHandle.Alloc(deathSemaphore, GCHandleType.Pinned);
	    deathSound = FMODUnity.RuntimeManager.CreateInstance(_deathSoundRef);

	    // Pass the object through the userdata of the instance
	    deathSound.setUserData(GCHandle.ToIntPtr(deathSemaphoreHandle));
	    // Keeping the delegate in a field keeps it referenced for as long as this component lives,
	    // so the garbage collector does not reclaim it while FMOD may still call it.
	    deathSound.setCallback(deathSoundCallback = DeathSoundEventCallback, EVENT_CALLBACK_TYPE.STARTED);
    }

    private void OnDestroy()
    {
	    // Release the FMOD event instance before freeing the semaphore object's GC handle,
	    // so the callback never reads user data that has already been freed.
	    deathSound.stop(STOP_MODE.ALLOWFADEOUT);
	    deathSound.release();
	    deathSemaphoreHandle.Free();

	    poEffects.stop(STOP_MODE.ALLOWFADEOUT);
	    poEffects.release();
    }

    // Marks the semaphore once the death sound has started.
    [AOT.MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
    static FMOD.RESULT DeathSoundEventCallback(EVENT_CALLBACK_TYPE type, System.IntPtr instancePtr, System.IntPtr parameterPtr)
    {
	    EventInstance instance = new EventInstance(instancePtr);

	    // Retrieve the user data
	    instance.getUserData(out System.IntPtr userdata);
	    // Only a STARTED callback with user data attached changes the semaphore.
	    if (userdata != System.IntPtr.Zero && type == EVENT_CALLBACK_TYPE.STARTED)
	    {
		    // Catch any exceptions before returning to native code
		    try {
			    // Update semaphore value
                ((DeathSoundSyncSemaphore)GCHandle.FromIntPtr(userdata).Target).value = 1;
		    }
		    catch (System.Exception e)
		    {
			    Debug.LogException(e);
		    }
	    }
	    return FMOD.RESULT.OK;
    }

    // Start is called before the first frame update
    private void Start() {
	    // Find all instances in the scene
	    ClawyEvilGhost[] all_ghosts = FindObjectsOfType<ClawyEvilGhost>();
	    // Ghosts and triggers are gathered once here; objects that appear in the scene later are
	    // never saved or restored.
	    for(int i = 0; i < all_ghosts.Length; i++) {
		    poGhosts.Add(new PoTriggersData {
			    ghost = all_ghosts[i],
			    dead = false,
		    });
	    }

	    // Find all instances in the scene
	    BasementCheckpoint[] all_checkpoints = FindObjectsOfType<BasementCheckpoint>();
	    for(int i = 0; i < all_checkpoints.Length; i++) {
		    componentEnabledStates.Add(new CheckpointTriggersData {
			    trigger = all_checkpoints[i],
			    enabled = false,
		    });
	    }
	    
	    // Tinky spawners share the list with the checkpoints, so a checkpoint also records whether
	    // each spawner has already fired and disabled itself.
	    BasementTinkySpawn[] all_tinkyspawners = FindObjectsOfType<BasementTinkySpawn>();
	    for(int i = 0; i < all_tinkyspawners.Length; i++) {
		    componentEnabledStates.Add(new CheckpointTriggersData {
			    trigger = all_tinkyspawners[i],
			    enabled = false,
		    });
	    }
	    
	    Objectives.SetObjective<BasementObjectives>(BasementObjectives.FindParts, _findPartsObjective);
    }

    /// <summary>
    /// Completes FindParts and then shows the Leave objective.
    /// </summary>
    public void FoundParts() {
        Objectives.CompleteObjective<BasementObjectives>(BasementObjectives.FindParts);
        Objectives.SetObjective<BasementObjectives>(BasementObjectives.Leave, _leaveObjective);
    }

    private void LateUpdate() {
	    // Starts very large, so when there are no live triggers the distance stays at the far end
	    // of the effect range.
	    float distanceToPoTriggers = 1e9f;
	    
	    Vector3 _cameraPosition = Player.Instance.Camera.transform.position;
	    for(int i = 0; i < poGhosts.Count; i++) {
		    ClawyEvilGhost _ghost = poGhosts[i].ghost;
		    if(_ghost.dead)
			    continue;
		    
		    for (int j = 0; j < _ghost.killTriggers.Length; j++) {
			    // Measures the distance from the camera to the nearest point on each trigger's
			    // collider. The distance is doubled for ghosts that are not killable, so they
			    // count as twice as far away.
			    float distance = Vector3.Distance(_ghost.killTriggers[j].GetComponent<Collider>().ClosestPoint(_cameraPosition), _cameraPosition) * (_ghost._isKillable ? 1.0f : 2.0f);
			    if (distance < distanceToPoTriggers) {
				    distanceToPoTriggers = distance;
			    }
		    }
	    }

	    float effectLerp = 1.0f - _poEffectsRange.InverseLerp(distanceToPoTriggers);
	    // The square root lifts low values: an effectLerp of 0.25 gives a weight of 0.5.
	    // Mathf.Lerp clamps the result to 0..1.
	    _poTriggerEffects.weight = Mathf.Lerp(0, 1, Mathf.Pow(effectLerp, 0.5f));
	    poEffects.setParameterByName("WarningLevel", effectLerp);
    }

    public static void SpawnTinky(Vector3 position) {
	    instance._shadow.gameObject.SetActive(true);
	    instance._shadow._motion.Teleport(position);
    }

    public static void DespawnTinky() {
        if (!ScreamerManager.Instance.isPlaying)
            ScreamerManager.Instance.PlaySpecialScreamer(Screamer.TinkyTeleport);
        instance._shadow.gameObject.SetActive(false);
    }

    public static void SetCheckpoint() {
	    Debug.Log("Setting checkpoint");
	    Transform playerTransform = Player.Instance.transform;
	    instance.playerSavedPosition = playerTransform.position;
	    instance.playerSavedRotation = playerTransform.rotation;

	    for (int i = 0; i < instance.poGhosts.Count; i++) {
            // The indexer writes into the list entries themselves, so the snapshot is stored in
            // the list rather than in copies.
            instance.poGhosts[i].dead = instance.poGhosts[i].ghost.dead;
	    }
	    for (int i = 0; i < instance.componentEnabledStates.Count; i++) {
		    instance.componentEnabledStates[i].enabled = instance.componentEnabledStates[i].trigger.enabled;
	    }
	    
	    instance.savedTinkyPosition = instance._shadow.transform.position;
	    instance.savedTinkyRotation = instance._shadow.transform.rotation;
	    instance.savedIsTinkyActive = instance._shadow.gameObject.activeSelf;
    }

    public static void RestartFromCheckpoint() {
	   RestartFromCheckpointRoutine().Forget();
    }
        
    public static async UniTask RestartFromCheckpointRoutine() {
	    Debug.Log("BASEMENT: Restoring checkpoint");
	    if(ScreamerManager.Instance.isPlaying == false) {
		    // The sound is stopped immediately and the semaphore cleared before starting it, so
		    // the wait below ends only when this new start is reported, not an earlier one.
		    instance.deathSound.stop(STOP_MODE.IMMEDIATE);
		    instance.deathSemaphore.value = 0;
		    instance.deathSound.start();
		    // Wait while semaphore is 0
		    while (instance.deathSemaphore.value == 0)
		    {
			    Debug.Log("BASEMENT: -- WAITING FOR SEMAPHORE.1");
			    await UniTask.Yield();
		    }
	    }
	    // Find references
	    Player player = Player.Instance;
	    Transform playerTransform = player.transform;
	    
	    // Restore the players stats
	    player.MotorController.RegenStamina();
	    player.Health.RestoreHealth();
	    player.Inventory.GetItem<NightVisionCamera>().charge = 1;
	    
	    // Play the screamer
	    if(ScreamerManager.Instance.isPlaying == false) {
		    ScreamerManager.Instance.PlaySpecialScreamer(Screamer.BasementDeath);
	    }
	    
	    // Unhide the bunny
	    instance._bunny.SetActive(true);
	    Player.Instance.Inventory.TakeBunny(false);

	    if (instance.savedIsTinkyActive) {
		    instance._shadow.transform.position = instance.savedTinkyPosition;
		    instance._shadow.transform.rotation = instance.savedTinkyRotation;
		    instance._shadow.gameObject.SetActive(true);
	    }
	    else {
		    instance._shadow.gameObject.SetActive(false);
	    }
	    for (int i = 0; i < instance._ghosts.Length; i++) {
		    instance._ghosts[i]._hackCustard.gameObject.SetActive(true);
		    instance._ghosts[i].SetState(PoPropHuntGhost.State.GuardCustard);
	    }

	    // One frame passes so that the screamer started above can report that it is playing before
	    // the loop checks it.
	    await UniTask.Yield();
	    while(ScreamerManager.Instance.isPlaying) {
		    Debug.Log("BASEMENT: -- WAITING FOR SCREAMER.2");
		    await UniTask.Yield();
	    }
	    
	    Debug.Log("-- LOAD COMPLETE");
	    // Put the player back in place
	    player.Motor.SetPosition(instance.playerSavedPosition);
	    playerTransform.rotation = instance.playerSavedRotation;
	    
	    // Restore the dead state
	    for (int i = 0; i < instance.poGhosts.Count; i++) {
            instance.poGhosts[i].ghost.dead = instance.poGhosts[i].dead;
            instance.poGhosts[i].ghost.Refresh();
	    }
	    for (int i = 0; i < instance.componentEnabledStates.Count; i++) {
            instance.componentEnabledStates[i].trigger.enabled = instance.componentEnabledStates[i].enabled;
	    }
    }
}
