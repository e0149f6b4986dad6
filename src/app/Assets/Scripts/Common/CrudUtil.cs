/*
 * Builds server API URLs by appending a path and an action suffix to one shared prefix, logging
 * each URL with Debug.Log. It also signs a GET request as a Base64 HMAC-SHA512 over the URI parts,
 * app ID, random value and date.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class CrudUtil
{
  /// <summary>
  /// PATH is appended with no separator, so "/user" passed to CREATE yields prefix +
  /// "/user/create".
  /// </summary>
  private static string CommonUrlPrefix = PhServerConstants.CURRENT + "/ixvenex";

    public static string GENERAL(string PATH)
    {
        var url = CommonUrlPrefix + PATH;
        Debug.Log("API Request : " + url);
        return url;
    }
    public static string CREATE(string PATH)
    {
        var url = CommonUrlPrefix + PATH + "/create";
        Debug.Log("API Request : " + url);
        return url;
    }

    public static string READ(string PATH, string id)
    {
        // The id is concatenated without URL escaping.
        var url = CommonUrlPrefix + PATH + "/get/" + id;
        Debug.Log("API Request : " + url);
        return url;
    }

    /// <summary>
    /// This builds the same URL as READ_ALL.
    /// </summary>
    public static string READ(string PATH)
    {
        var url = CommonUrlPrefix + PATH + "/get/all";
        Debug.Log("API Request : " + url);
        return url;
    }

    public static string READ_ALL(string PATH)
    {
        var url = CommonUrlPrefix + PATH + "/get/all";
        Debug.Log("API Request : " + url);
        return url;
    }

    public static string UPDATE(string PATH)
    {
        var url = CommonUrlPrefix + PATH + "/update";
        Debug.Log("API Request : " + url);
        return url;
    }

    public static string encryptedVal(Uri uri, string date, string random)
    {
        var appID = PhServerConstants.APP_ID;
        var secret = PhServerConstants.SECRET;

        // Every field ends in a newline, the last included. Uri.Port fills in the scheme default,
        // for example 443 for https when no port is given.
        string stringToSign = "GET" + "\n" +
                                uri.Scheme + "\n" +
                                 uri.Host + ":" + uri.Port + "\n" +
                                 uri.AbsolutePath + "\n" +
                                 appID + "\n" +
                                random + "\n" +
                                 date + "\n";
        // Encoding.ASCII turns any non-ASCII character into '?' before hashing.
        byte[] secretBytes = Encoding.ASCII.GetBytes(secret);
        HMAC hmac = new HMACSHA512(secretBytes);
        byte[] stringToSignBytes = Encoding.ASCII.GetBytes(stringToSign);
        byte[] hash = hmac.ComputeHash(stringToSignBytes);
        hmac.Dispose();
        // The 64-byte hash encodes to 88 Base64 characters.
        return Convert.ToBase64String(hash);
    }

}
