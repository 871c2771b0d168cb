using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;

public class DataManager : MonoBehaviour
{
    [Serializable]
    public class Data
    {
        public Dictionary<string, float> animationTimes;
        public float MusicVolume;
        public float SFXVolume;
        public List<bool> levels;
        public List<SerializableVector3> positionOfBalls;
        public bool[] disabledBalls;
        public int lastLevel;
        public bool resetBalls;

        public Data()
        {
            lastLevel = -1;
            positionOfBalls = new List<SerializableVector3>();
            levels = new List<bool>();
            animationTimes = new Dictionary<string, float>();
            disabledBalls = new bool[GlobalVariables.numOfBalls];

            MusicVolume = 1;
            SFXVolume = 1;

            //Set all levels to false except the first one
            for (int i = 0; i < GlobalVariables.numOfLevels; i++)
            {
                levels.Add(false);
            }
            levels[0] = true;
        }
    }

    [Serializable]
    public struct SerializableVector3
    {
        public float x, y, z;

        public SerializableVector3(float rX, float rY, float rZ)
        {
            x = rX;
            y = rY;
            z = rZ;
        }

        public SerializableVector3(Vector3 vec)
        {
            x = vec.x;
            y = vec.y;
            z = vec.z;
        }

        public override string ToString()
        {
            return String.Format("[{0}, {1}, {2}]", x, y, z);
        }

        public static implicit operator Vector3(SerializableVector3 rValue)
        {
            return new Vector3(rValue.x, rValue.y, rValue.z);
        }

        public static implicit operator SerializableVector3(Vector3 rValue)
        {
            return new SerializableVector3(rValue.x, rValue.y, rValue.z);
        }
    }

    //Only lets the save file resolve to the save data types and plain collections
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in save file: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            while (type.IsArray)
            {
                type = type.GetElementType();
            }

            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
            }

            if (type.Assembly == typeof(DataManager).Assembly)
            {
                return true;
            }

            if (type.Assembly == typeof(object).Assembly)
            {
                return type.IsPrimitive || type == typeof(string) || type.Namespace == "System.Collections.Generic";
            }

            return false;
        }
    }

    public Data data;
    public LevelManager levelManagerScript;

    private string path = "/Data.dat";

    public bool GetLevel(int i)
    {
        if (i < data.levels.Count)
        {
            return data.levels[i];
        }
        else
        {
            Debug.Log("DataManager.GetLevel index out of range");
        }
        return false;
    }

    public void SetLevel(int i)
    {
        if (i < data.levels.Count)
        {
            data.levels[i] = true;
        }
        else
        {
            Debug.Log("DataManager.SetLevel index out of range");
        }
    }

    /// <summary>
    /// Get the volume for the music from the save file
    /// </summary>
    public float GetMusicVolume()
    {
        return data.MusicVolume;
    }

    /// <summary>
    /// Get the volume for the SFX from the save file
    /// </summary>
    public float GetSFXVolume()
    {
        return data.SFXVolume;
    }

    /// <summary>
    /// Set the volume for the game music
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        data.MusicVolume = volume;
    }

    /// <summary>
    /// Set the volume for the SFX in the game
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        data.SFXVolume = volume;
    }


    public void Save()
    {
        //Data we want to save

        //Save lastly played level data
        levelManagerScript.Save();

        if (levelManagerScript.animationsManager != null)
        {
            levelManagerScript.animationsManager.SaveTimes();
        }

        //formating Unity's compiled data into binary data to save it
        BinaryFormatter bFormatter = new BinaryFormatter();
        FileStream fileStream = File.Create(Application.persistentDataPath + path);

        //saving using binary formatter the Data class variable data
        bFormatter.Serialize(fileStream, data);
        fileStream.Close();

    }

    public void Load()
    {
        //Unformatting and reading the .dat file
        BinaryFormatter bFormatter = new BinaryFormatter();
        bFormatter.Binder = new SaveDataBinder();
        using (FileStream fileStream = File.Open(Application.persistentDataPath + path, FileMode.Open))
        {
            //overwrite the data variable with the file data
            data = (Data)bFormatter.Deserialize(fileStream);
        }

    }

    void Awake()
    {
        System.Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");

        if (File.Exists(Application.persistentDataPath + path))
        {
            try
            {
                Load();
            }
            catch (SerializationException)
            {
                //a damaged save file starts the game afresh
                data = new Data();
            }
        }
        else
        {
            data = new Data();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus == true)
        {
            Save();
        }
    }
}
