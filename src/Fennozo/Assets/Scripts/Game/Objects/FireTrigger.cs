/*
 * Turns on the sibling object named Fire under the same parent the first time a Player-tagged
 * collider enters this 2D trigger.
 */
using UnityEngine;

public class FireTrigger : MonoBehaviour
{
    private bool isLit = false;
    private GameObject fire;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.gameObject.CompareTag("Player") || isLit)
            return;

        fire = transform.parent.Find("Fire").gameObject;
        isLit = true;
        fire.SetActive(true);
    }
}
