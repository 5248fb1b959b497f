/*
 * Grows a tree through a list of stages. Each stage sets the health maximum and the sprite, then
 * tweens the object's scale toward greenzoneScale over one second along transitionScaleCurve. It
 * then waits timeUntilNextState and advances to the next stage. GoToDeadState stops any running
 * stage and plays deadTreeState instead, and isDead blocks any further advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TreeStates : MonoBehaviour
{
    public int currentState = 0;

    public SpriteRenderer treeSpriteRenderer;
    public HealthComponent treeHealth;
    public UnityEvent OnChangeStates;

    [Serializable]
    public struct TreeState
    {
        public Sprite treeStateSprite;
        public Vector3 greenzoneScale;
        public float timeUntilNextState;
        public float stateHealth;
    }

    public List<TreeState> treeStates;
    public TreeState deadTreeState;
    private const float transitionTime = 1.0f;
    public AnimationCurve transitionScaleCurve;

    private bool isTransitioning = false;

    private bool isDead = false;

    private void Start()
    {
        StartCoroutine(TransitionStates(treeStates[currentState]));
    }

    public void TransitionToNextState()
    {
        // Past the last stage the index exceeds the list and no new stage starts.
        currentState++;
        if(currentState < treeStates.Count && !isDead)
        {
            StartCoroutine(TransitionStates(treeStates[currentState]));
        }
    }
    IEnumerator TransitionStates(TreeState newState)
    {
        isTransitioning = true;
        var timer = 0f;
        var currentScale = transform.localScale;
        var currentSpriteScale = treeSpriteRenderer.transform.localScale;

        // Measured from the scale at the moment the stage begins, so the dead state tweens from
        // wherever an interrupted growth stopped.
        var deltaScale = newState.greenzoneScale - currentScale;
        treeHealth.SetNewMaximum(newState.stateHealth);
        treeSpriteRenderer.sprite = newState.treeStateSprite;
        OnChangeStates.Invoke();
        while (isTransitioning && timer != transitionTime)
        {
            timer = Mathf.Min(timer + Time.deltaTime, transitionTime);
            transform.localScale = currentScale + deltaScale * transitionScaleCurve.Evaluate(timer / transitionTime);
            // The sprite child scales by the curve value times its starting scale rather than
            // toward a target, so a curve ending at 1 restores its starting size.
            treeSpriteRenderer.transform.localScale = currentSpriteScale * transitionScaleCurve.Evaluate(timer / transitionTime);

            yield return null;
        }
        isTransitioning = false;
        yield return new WaitForSeconds(newState.timeUntilNextState);
        // Also runs after the dead state, but isDead keeps it from starting another stage.
        TransitionToNextState();
        yield return null;
    }


    public void GoToDeadState()
    {
        isDead = true;
        StopAllCoroutines();
        StartCoroutine(TransitionStates(deadTreeState));
    }
}
