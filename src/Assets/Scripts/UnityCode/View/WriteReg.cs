/*
 * Stores values in the current user's registry under SOFTWARE and the subkey named in key. On
 * Start it writes the local version and the parent folder of the data path. Helpers also read a
 * value, delete a subkey and test whether a subkey exists, each opening SOFTWARE and then the key
 * subkey.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using UnityEngine;

public class WriteReg : MonoBehaviour
{
    /// <summary>
    /// The subkey under HKEY_CURRENT_USER\SOFTWARE that every helper reads from or writes to.
    /// </summary>
    string key ="BRATETOR";
    // Use this for initialization
    void Start()
    {
        WTRegedit("version",Globe.Constans.Local_Version.ToString());
        string dataPath = Application.dataPath;//数据文件夹
        // Cuts off the last path segment and adds a slash, so "C:/Game/App_Data" becomes
        // "C:/Game/".
        string path = dataPath.Remove(dataPath.LastIndexOf('/')) + "/";
        WTRegedit("path", path);//数据文件夹的父目录

    }

    // Update is called once per frame
    void Update()
    {

    }
    string GetRegistData(string name)
    {
        string registData;
        RegistryKey hkcu;

        hkcu = Registry.CurrentUser;
        try
        {
            RegistryKey software = hkcu.OpenSubKey("SOFTWARE", true);
            RegistryKey aimdir = software.OpenSubKey(key, true);//SOFTWARE下的本程序项
            if (aimdir == null)
                return string.Empty;
            // A missing value comes back from GetValue as null, which Convert.ToString turns into
            // an empty string.
            registData= Convert.ToString(aimdir.GetValue(name));
            return registData;
        }
        catch (System.Security.SecurityException e)
        {
            UnityEngine.Debug.Log("nosecurity");
        }
        catch (System.UnauthorizedAccessException e)
        {
        }
        return string.Empty;
    }

    void WTRegedit(string name,string tovalue)
    {
        RegistryKey hkcu;
        hkcu = Registry.CurrentUser;
        try
        {
            using (RegistryKey software = hkcu.OpenSubKey("SOFTWARE", true))
            using (RegistryKey aimdir = software.CreateSubKey(key))
                aimdir.SetValue(name, tovalue);
        }
        catch (System.Security.SecurityException e)
        {
            UnityEngine.Debug.Log("nosecurity");
        }
        catch (System.UnauthorizedAccessException e)
        {
        }
    }

    void DeleteRegist(string name)
    {
        RegistryKey software;
        RegistryKey aimdir;
        RegistryKey hkcu;
        string[] subkeyNames;
        hkcu = Registry.CurrentUser;
        software = hkcu.OpenSubKey("SOFTWARE", true);
        aimdir = software.OpenSubKey(key, true);
        if (aimdir == null)
            return;

        // Matches subkey names, not the values that WTRegedit writes.
        subkeyNames = aimdir.GetSubKeyNames();
        foreach (string i in subkeyNames)
        {
            if (i == name)
            {
                aimdir.DeleteSubKeyTree(name);
            }
        }
    }

    /// <summary>
    /// 判断注册表是否存在
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    bool IsRegeditExit(string name)
    {
        bool _exit = false;
        string[] subkeyNames;
        RegistryKey hkcu = Registry.CurrentUser;
        RegistryKey software = hkcu.OpenSubKey("SOFTWARE", true);
        RegistryKey aimdir = software.OpenSubKey(key, true);
        if (aimdir == null)
            return false;
        // Like DeleteRegist, this checks subkey names rather than values.
        subkeyNames = aimdir.GetSubKeyNames();
        foreach (string keyName in subkeyNames)
        {
            if (keyName == name)
            {
                _exit = true;
                return _exit;
            }
        }
        return _exit;
    }
}
