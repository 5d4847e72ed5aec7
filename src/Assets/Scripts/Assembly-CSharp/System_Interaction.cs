/*
 * Picks the single interactable object the local player is looking at, about four times a second,
 * and keeps the on-screen hint in step with it. Interactables register themselves in a list.
 * OnUpdate filters that list by target set, active and enabled, then by body distance, camera view
 * angle and an unobstructed ray from the camera. It keeps the candidate with the smallest angle as
 * activeInteractable and tells UI_Interaction to show, update or hide the hint as that choice
 * changes. TryDoInteraction forwards a use to the chosen object.
 */
using UnityEngine;
using System.Collections.Generic;

public class System_Interaction : ISystem, IActionInputListener
{
    public static SystemGroup __group = SystemGroup.Game;

    public static System_Interaction singleton;

    public UI_Interaction ui_interaction;

    public List<Interactionable> interactions = new List<Interactionable>();

    /// <summary>
    /// A target already in the list is ignored, so repeated registration does not get it scanned
    /// twice.
    /// </summary>
    public void RegisterInteraction(Interactionable target)
    {
        if (interactions.IndexOf(target) == -1)
        {
            interactions.Add(target);
        }
    }

    public void UnregisterInteraction(Interactionable target)
    {
        interactions.Remove(target);
    }

    public void OnInputAction(TypeActionInput actionInputType, string actionName, float value)
    {
       
    }

    public void TryDoInteraction()
    {
        if (activeInteractable != null)
        {
            activeInteractable.OnLocalPlayerInteraction();
        }
    }

    public Interactionable activeInteractable;

    /// <summary>
    /// Interaction range of 3 units, squared to 9 so distances can be compared against sqrMagnitude
    /// without a square root.
    /// </summary>
    static float minInteractionDist = 3;
    static float minInteractionDistSquare = minInteractionDist * minInteractionDist;

    bool isSystemActive;

    /// <summary>
    /// Turning off clears the current target and hides the hint, which needs ui_interaction to be
    /// assigned already.
    /// </summary>
    public void SetActive(bool state)
    {
        if(state)
        {
            isSystemActive = true;
        }else
        {
            activeInteractable = null;
            ui_interaction.HideInteractionHint();

            isSystemActive = false;
        }
    }

    float timeUntilNextUpdate;

    public override void OnUpdate()
    {
        if (PlayerCharacter.Singleton == null) return;

        // The search is switched off while the player sits in a vehicle and back on once they
        // leave.
        if(PlayerCharacter.Singleton.ch.isInVehicle())
        {
            if(isSystemActive) SetActive(false);
        }else
        {
            if(isSystemActive == false) SetActive(true);
        }

        if (isSystemActive == false)
        {
            return;
        }

        timeUntilNextUpdate -= Time.deltaTime;

        if(timeUntilNextUpdate > 0)
        {
            return;
        }

        // Limits the scan to one pass per 0.25 seconds; the hint position is refreshed only on
        // these passes.
        timeUntilNextUpdate = 0.25f;

        Interactionable bestInteractionable = null;

        float bestDist = 100000;
        float bestViewAngle = 9000;

        for (int i = 0; i < interactions.Count; i++)
        {
            var interaction = interactions[i];
            if(interaction.GetTarget() == null)
            {
                continue;
            }
            if (interaction.GetTarget().active == false)
            {
                continue;
            }

            if(interaction.GetState() == false)
            {
                continue;
            }
            
            Vector3 t_target = interaction.GetInteractionablePosition(); //~chest

            Vector3 cameraToTarget = (-Camera.main.transform.position) + t_target; // from player camera to object
            // Range is measured from the player's body, while the view angle below is measured
            // from the camera.
            Vector3 playerToTarget = (-PlayerCharacter.Singleton.transform.position) + t_target; // vec from player body to item

            float squaredDistance = playerToTarget.sqrMagnitude;

            if(squaredDistance < minInteractionDistSquare)
            {
                float viewAngle = Vector3.Angle(Camera.main.transform.forward, cameraToTarget);

                if (viewAngle > 180.0f)
                {
                    viewAngle -= 360.0f;
                }

                if (viewAngle < -180.0f)
                {
                    viewAngle += 360.0f;
                }

                viewAngle = Mathf.Abs(viewAngle);

                // Objects more than 90 degrees off the camera's forward direction, that is behind
                // the camera, are never chosen.
                if (viewAngle > 90) continue;

                // Keeps the smallest angle so far; an equal angle later in the list replaces the
                // earlier candidate.
                if (viewAngle > bestViewAngle) continue;

                Ray t_ray = new Ray(Camera.main.transform.position, t_target - Camera.main.transform.position);

                RaycastHit t_hit;
                // Casts against layer mask 1 only. A hit on a collider outside the target and its
                // root hierarchy counts as blocking, and no hit at all leaves the target visible.
                Physics.Raycast(t_ray, out t_hit, cameraToTarget.magnitude, 1);

                if(t_hit.collider != null)
                {
                    if(t_hit.collider.gameObject != interaction.GetTarget() && t_hit.collider.transform.root != interaction.GetTarget().transform.root)
                    {
                        continue;
                    }
                }

                {
                    bestDist = squaredDistance;
                    bestViewAngle = viewAngle;
                    bestInteractionable = interaction;
                }
            }
        }

        // The same target as last pass only repositions the hint; a new target re-shows it so the
        // text and icon change.
        if(bestInteractionable != null && bestDist < minInteractionDistSquare)
        {
            if(activeInteractable == bestInteractionable)
            {
                ui_interaction.UpdateInteraction(activeInteractable);
            }else
            {
                activeInteractable = bestInteractionable;

                ui_interaction.ShowInteractionHint(activeInteractable);
                ui_interaction.UpdateInteraction(activeInteractable);
            }
        }else
        {
            if(activeInteractable != null)
            {
                activeInteractable = null;
                ui_interaction.HideInteractionHint();
            }
        }
    }

    public override void Load()
    {
        base.Load();

        // The singleton is set before the additive scene loads, because that scene's
        // UI_Interaction registers itself on it in Awake.
        singleton = this;

        Core.LoadScene("Additive_Interaction", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    /// <summary>
    /// Registers the Use action and this listener with the input system, then starts the search.
    /// </summary>
    public override void OnReady()
    {
        base.OnReady();

        System_InputAction.singleton.RegisterAction("Use");
        System_InputAction.singleton.RegisterListener(this);

        SetActive(true);
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_Interaction");

        singleton = null;

       if(System_InputAction.singleton != null) System_InputAction.singleton.UnregisterListener(this);

        
    }
}
