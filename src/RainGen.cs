using UnityEngine;

public class RainGen : MonoBehaviour
{	
	public GameObject dropObject;

	public float delay = 1;
	private float _time;
	
	//the time before the droplet object will be destroyed
	public float drop_lifetime;
	//the range of rain possible area
	public float rain_range = 1f;
	
	//the min(x), max(y) size of the particle
	public Vector2 drop_size;
	
	void Update ()
	{
		// _time starts at 0, so the first drop appears once Time.time reaches delay, and at most
		// one drop spawns per frame.
		if(Time.time >= _time + delay)
		{
			CreateRainDrop();
			// Resetting to the current time means frame overshoot is not carried into the next
			// interval.
			_time = Time.time;
		}
	}
	
	public void CreateRainDrop()
	{
		GameObject rain = Instantiate(dropObject, 
			new Vector3(transform.position.x + Random.Range(-rain_range,rain_range), 
			transform.position.y + Random.Range(-rain_range,rain_range), 
			transform.position.z + Random.Range(-rain_range,rain_range))
			, transform.rotation);
		
		float size = Random.Range(drop_size.x, drop_size.y);
		rain.transform.localScale = new Vector3(size,size,size);
		
		Destroy(rain, drop_lifetime);
	}
}
