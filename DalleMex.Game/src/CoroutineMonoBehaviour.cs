/*
 * Exposes Unity's coroutine starting through ICoroutineStarter by forwarding to
 * MonoBehaviour.StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class CoroutineMonoBehaviour : MonoBehaviour, ICoroutineStarter
{
    private void Start() { }

    Coroutine ICoroutineStarter.StartCoroutine(IEnumerator routine)
    {
        return this.StartCoroutine(routine);
    }
}
