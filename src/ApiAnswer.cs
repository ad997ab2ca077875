/*
 * Serializable shapes for server replies: a status, code and message block, a typed item array,
 * and image metadata.
 */
using System;
using Tools;

[Serializable]
public class JsonData
{
    public int status;
    public int code;
    public string message;
}

[Serializable]
public class ApiAnswer<T>
{
    public T[] items;
    public JsonData data;
}

[Serializable]
public class JsonImage
{
	public string id;
	public string src;
	public string title;
	public string width;
	public string height;
	public string udate;
}
