/*
 * Forwards an animation-end call to SignCallback, which defaults to an empty delegate.
 */
using System;
using UnityEngine;

public class AltarSignHelper : MonoBehaviour {

    public Action SignCallback = delegate { };

    public void AnimationEnd() {
        SignCallback();
    }
	
}
