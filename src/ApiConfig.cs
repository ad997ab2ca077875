/*
 * Picks server base addresses from one mode switch. Each getter maps CurrentApiMode to a Release
 * or Test host, for the general API, the per-user API or static JSON storage. Every returned
 * address ends with a slash.
 */
using Garage;
using Tools;
using UnityEngine;
using UnityEngine.Serialization;

public class ApiConfig : Singleton<ApiConfig>
{
    // Параметры API сервера приложения

    public const string userAndPass = "USER_PLACEHOLDER:PASSWORD_PLACEHOLDER";
    public const string appToken = "APP_TOKEN_PLACEHOLDER";

	public ApiMode CurrentApiMode = ApiMode.Release;

    public string GetApiUrl()
    {
        switch (CurrentApiMode)
        {
            case ApiMode.Release:
				return "https://api.autostudio.example/api/";
            case ApiMode.Test:
				return "https://test.autostudio.example/api/";
        }

        // Reached only when CurrentApiMode holds a value outside the two named members, for
        // example (ApiMode)0. That is the enum's default value, because Release is 1.
        return null;
    }

    public string GetApiUrlUser()
    {
        switch (CurrentApiMode)
        {
            case ApiMode.Release:
				return "https://api.autostudio.example/apiUser/";
			case ApiMode.Test:
				return "https://test.autostudio.example/apiUser/";
        }

        return null;
    }

    public string GetStaticUrl()
    {
        switch (CurrentApiMode)
        {
            case ApiMode.Release:
				return "https://api.autostudio.example/storage/json/data/";
			case ApiMode.Test:
				return "https://test.autostudio.example/storage/json/data/";
        }

        return null;
    }

    public enum ApiMode
    {
        Release = 1,
        Test = 2
    }
}
