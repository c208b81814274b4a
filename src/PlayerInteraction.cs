/*
 * Runs the player's use of the current InteractionElement, which other code sets through
 * SetInteractionElement. Each frame, unless the game is paused, a Fire1 press or the
 * actionRequired flag activates the element once. While that action runs, movement input cancels
 * it through EmergencyDeactivateElement and StopAction. It also owns a detached particle rig and a
 * sound that ActivateDestructionSystem turns on and off, hiding the player's body meanwhile.
 * Initialize runs from Awake and from Player.Activate; its flag makes it run only once.
 */
using UnityEngine;

public class PlayerInteraction : MonoBehaviour {

    public static PlayerInteraction instance;
    [SerializeField] InteractionElement lastInteractionElement;

    [SerializeField] GameObject destructionParticles;
    ParticleSystem[] particles;
    public AudioSource destructionProcessSound;

    /// <summary>
    /// True from activation until StopAction, blocking another activation while an action runs.
    /// </summary>
    bool inAction;
    bool initialized;

    /// <summary>
    /// A one-frame request: UseInteractionElement clears it at the end of every call, so setting it
    /// gives at most one activation attempt.
    /// </summary>
    public bool actionRequired;

    void Awake() {
        Initialize();
    }

    public void Initialize()
    {
        if (!initialized)
        {
            instance = this;
            initialized = true;

            if (destructionParticles != null)
            {
                particles = destructionParticles.GetComponentsInChildren<ParticleSystem>();
                // Unparented so the particles stay where they are placed instead of following the
                // player.
                destructionParticles.transform.parent = null;
            }
        }
    }

    void Update() {
        // After a win or loss the element is dropped, so nothing more can be activated.
        if (Player.instance.stopAllActions && lastInteractionElement != null) {
            lastInteractionElement = null;
        }

        // With stopAllActions set and movement disabled, this still runs, but the element is
        // already null, so only actionRequired gets cleared.
        if (!Player.instance.stopAllActions || !PlayerMovement.instance.CanMove()) //Player actions
        {
            if (CoreController.instance != null && CoreController.instance.gameOnPause)
            {
                return;
            }
            else
            {
                UseInteractionElement();
            } 
        }
    }

    void UseInteractionElement() {
        if(lastInteractionElement != null) {
            if (lastInteractionElement.isActiveAndEnabled) {
                if (!inAction)
                {
                    if (Input.GetButtonDown("Fire1") || actionRequired)
                    {
                        inAction = true;
                        lastInteractionElement.ActivateElement();
                    }
                }
                else
                {
                    // Cancels only when movement is allowed and some axis exceeds 0.1; while
                    // movement is stopped the action continues.
                    if (PlayerMovement.instance.CanMove() && PlayerMovement.instance.PlayerMakeSomeMovement())
                    {
                        lastInteractionElement.EmergencyDeactivateElement();
                        StopAction();
                    }
                }
            }
            else {
                // A disabled element ends the action without EmergencyDeactivateElement.
                StopAction();
            }
        }
        actionRequired = false;
    }

    public void StopAction() {
        inAction = false;
        actionRequired = false;

        if (UIController.instance != null)
        {
            UIController.instance.pressAction.CloseWindow();
        }
        
    }

    public void Win() {
        if (lastInteractionElement != null)
        {
            lastInteractionElement.EmergencyDeactivateElement();
        }
    }

    public void MakeVisualAction(bool make) {
    }

    public void SetInteractionElement(InteractionElement element) {
        // Only a switch to null deactivates the old element; replacing it with another element
        // does not.
        if (element == null && lastInteractionElement != null) {
            lastInteractionElement.EmergencyDeactivateElement();
        }

        lastInteractionElement = element;
    }

    public InteractionElement GetInteractionElement() {
        if(lastInteractionElement == null && UIController.instance != null) { //if player two times down|stand up
            UIController.instance.pressAction.CloseWindow();
        }
        return lastInteractionElement;
    }

    public void ActivateDestructionSystem(bool activate, Transform destr) {
        if (activate) {
            if(destr != null) {
                // Particles sit 5 units below the given transform; a null destr leaves them where
                // they were.
                destructionParticles.transform.position = destr.transform.position - new Vector3(0, 5, 0);
            }

            // The body is hidden while the effect runs and shown again when it is turned off.
            PlayerMovement.instance.body.gameObject.SetActive(false);

            if (destructionProcessSound != null && !destructionProcessSound.isPlaying) {
                destructionProcessSound.Play();
            }

            for (int i = 0; i < particles.Length; i++) {
                particles[i].Play();
            }
        }
        else {
            if (destructionProcessSound != null && destructionProcessSound.isPlaying)
            {
                destructionProcessSound.Stop();
            }
            PlayerMovement.instance.body.gameObject.SetActive(true);
            for (int i = 0; i < particles.Length; i++) {
                particles[i].Stop();
            }
        }
    }
}
