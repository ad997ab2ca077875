/*
 * Serializable brand record listing its brake models; Models starts as an empty array.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BrandBrakes
{
	public int id;
	public string title;
	public string udate;
	public string cnt;
	public JsonImage image;
    public Brakes[] Models = new Brakes[0];
}
