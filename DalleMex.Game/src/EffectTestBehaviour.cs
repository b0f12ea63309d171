/*
 * Test harness that plays one animation on every UnitView found under UnitsContainer whenever one
 * of its click handlers is called.
 */
using System.Collections.Generic;
using DalleMex.Presentation;
using UnityEngine;

public class EffectTestBehaviour : MonoBehaviour
{
    public GameObject UnitsContainer;

    private List<UnitView> _units;

    void Start()
    {
        // The units are collected once at Start. Inactive children are skipped by default, and
        // units added to the container later are not animated.
        _units = new List<UnitView>(UnitsContainer.GetComponentsInChildren<UnitView>());
    }

    public void OnWalkClicked()
    {
        foreach (var unit in _units)
        {
            unit.UnitAnimator.PlayWalking();
        }
    }

    public void OnIdleClicked()
    {
        foreach (var unit in _units)
        {
            unit.UnitAnimator.StopWalking();
        }
    }

    public void OnGotHitClicked()
    {
        foreach (var unit in _units)
        {
            unit.UnitAnimator.PlayGotHit();
        }
    }

    public void OnBasicClicked()
    {
        foreach (var unit in _units)
        {
            unit.UnitAnimator.PlayBasicAttack();
        }
    }

    public void OnSpecialClicked()
    {
        foreach (var unit in _units)
        {
            unit.UnitAnimator.PlaySpecialAttack();
        }
    }
}
