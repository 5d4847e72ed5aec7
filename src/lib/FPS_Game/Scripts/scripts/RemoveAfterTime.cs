using UnityEngine;

public class RemoveAfterTime : MonoBehaviour {


		public float timeout = 10.0f;

		// Use this for initialization
		void Start () {

		}
	
		// Update is called once per frame
		void Update () {
			// Destroys its object once timeout seconds have elapsed. Callers may shorten timeout
			// right after adding the component.
			timeout -= Time.deltaTime;
			if( timeout < 0 ) {
				Destroy(this.gameObject);
			}
		}
}
