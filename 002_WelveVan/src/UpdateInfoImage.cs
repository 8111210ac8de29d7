/*
 * The component's Start and Update have empty bodies, so it adds no behavior.
 */
using UnityEngine;

public class UpdateInfoImage : MonoBehaviour {

    private void Start() {
    }

    private void Update() {
        
    }
}
