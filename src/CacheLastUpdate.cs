/*
 * Serializable shapes for JSON holding four integer update_ fields, which Items nests under an
 * items field.
 */
using System;
using Pelvavik.API;

[Serializable]
public class CacheLastUpdate
{
	public int update_kuzovs;
	public int update_wheels;
	public int update_tuning;
	public int update_brakes;	
}

[Serializable]
public class Items
{
	public CacheLastUpdate items;
}
