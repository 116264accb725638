using UnityEngine;

/// <summary>
/// The touch spark (Glb.Wk.touch_particle): a short spark object at each point the screen is
/// touched, in the 960x640 screen pixels the touch code uses. The sparks come from a small ring, so
/// a new touch reuses the oldest; Update, run once a frame like every MonoBehaviour's, puts each
/// spark out when its time is over.
/// </summary>
public class TouchParticle : MonoBehaviour
{
	const int SPARK_MAX = 8;
	const float SPARK_TIME = 0.5f;	// seconds a spark shows

	GameObject[] spark = new GameObject[SPARK_MAX];
	float[] spark_end = new float[SPARK_MAX];
	int spark_next;

	public void make_particle(int x, int y)
	{
		GameObject obj = spark[spark_next];
		if (obj == null) {
			obj = spark[spark_next] = new GameObject("touch_spark");
			obj.transform.parent = transform;
		}
		obj.transform.localPosition = new Vector3(x, y, 0f);
		obj.SetActive(true);
		spark_end[spark_next] = Time.time + SPARK_TIME;
		spark_next = (spark_next + 1) % SPARK_MAX;
	}

	public void Update()
	{
		for (int i = 0; i < SPARK_MAX; i++) {
			if (spark[i] != null && spark[i].activeSelf && Time.time >= spark_end[i]) {
				spark[i].SetActive(false);
			}
		}
	}
}
