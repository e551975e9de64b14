/*
 * Returns a player who falls into the pit to the nearest teleport point. When a Player-tagged
 * collider enters while its Stats report invulnerability, a coroutine waits for that to end and
 * then requests damage, and leaving first cancels the wait. The request removes control and, one
 * second later, warps the player to the closest child of teleportLocations, but only while MinHP
 * is above 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamagePit : DamageVolume
{
    [SerializeField]
    private GameObject teleportLocations;
    /// <summary>
    /// Holds only the latest wait; a second entry overwrites it, so exit stops just the newest one.
    /// </summary>
    private IEnumerator invulnerableWait;

    private void Awake()
    {
        // Damage that this pit requests is then attributed to the pit itself.
        owner = gameObject;
    }

    public void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            invulnerableWait = IsPlayerInvulnerable(other.GetComponent<Stats>());
            StartCoroutine(invulnerableWait);
        }
    }
    //check if the player is currently flashing and wait
    IEnumerator IsPlayerInvulnerable(Stats _stats) {
        if (_stats.Invulnerable) {
            yield return new WaitUntil(()=>!_stats.Invulnerable);
            OnDamageRequested(_stats.gameObject);
        }
    }
    public void OnTriggerExit(Collider other)
    {
        // Only the wait stops; a warp already requested still runs.
        if(other.gameObject.tag == "Player" && invulnerableWait != null)
        {
            StopCoroutine(invulnerableWait);
        }
    }

    //reimplemented due to different behavior i.e, no invulnerability on impact
    public override void OnDamageRequested(GameObject _gameObject)
    {
        Player getPlayer = _gameObject.GetComponent<Player>();
        if(getPlayer.Stats.MinHP > 1) {
            getPlayer.SetControllable(false);
            StartCoroutine(CoroutineUtils.WaitForSeconds(()=>{
            getPlayer.Warp(GetNearestTeleportLocation(getPlayer.transform.position), false);
            }, 1f));
        }
    }
    //get closest teleport position from all the valid locations across the game
    private Vector3 GetNearestTeleportLocation(Vector3 _pos) {
        int nearestChild = -1;
        float nearestChildDistance = float.PositiveInfinity;
        for(int i = 0; i < teleportLocations.transform.childCount; i++) {
            // Squared distance ranks points the same way true distance does, without a square
            // root: from the origin, children at (2,0,0) and (0,0,3) give 4 and 9, so the first
            // wins, and the strict < keeps the earlier child on a tie.
            float getChildDistance = Vector3.SqrMagnitude(teleportLocations.transform.GetChild(i).position - _pos);
            if(nearestChild == -1) {
                nearestChildDistance = getChildDistance;
                nearestChild = i;
            }
            else {
                if(getChildDistance < nearestChildDistance) {
                    nearestChildDistance = getChildDistance;
                    nearestChild = i;
                }
            }
        }
        return teleportLocations.transform.GetChild(nearestChild).position;
    }
}
