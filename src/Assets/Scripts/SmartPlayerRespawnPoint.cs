using System.Collections.Generic;
using UnityEngine;

// TankAttack player respawn that moves up with the front: the point whose
// requiredCapturedFlags is the highest one already reached
public class SmartPlayerRespawnPoint : MonoBehaviour {
    public static List<SmartPlayerRespawnPoint> all = new List<SmartPlayerRespawnPoint>();

    public int requiredCapturedFlags = 0;

    void Awake() {
        all.Add( this );
    }

    void OnDestroy() {
        all.Remove( this );
    }

    public static SmartPlayerRespawnPoint currentlyActive {
        get {
            int captured = FlagOneTimeCapture.getTriggeredCount();
            SmartPlayerRespawnPoint best = null;
            for( int i = 0; i < all.Count; i++ ) {
                SmartPlayerRespawnPoint p = all[i];
                // Each point needing no more flags than are captured is a candidate, and the
                // highest requirement wins. On a tie the earlier registered point stays. If no
                // point qualifies, the result is null.
                if( p.requiredCapturedFlags <= captured && ( best == null || p.requiredCapturedFlags > best.requiredCapturedFlags ) ) {
                    best = p;
                }
            }
            return best;
        }
    }
}
