/*
 * Lets code start engine coroutines through an interface with the same signature as
 * MonoBehaviour's StartCoroutine.
 */
using System.Collections;

public interface ICoroutineStarter
{
    UnityEngine.Coroutine StartCoroutine(IEnumerator routine);
}
