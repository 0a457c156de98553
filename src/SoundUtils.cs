/*
 * Finds a Fabric timeline parameter by exact name and returns the first match; if none matches, it
 * logs an error and returns null.
 */
using UnityEngine;
using Fabric;
using Fabric.TimelineComponent;

public static class SoundUtils
{
    public static TimelineParameter GetTimelineParameterByName(TimelineComponent tc, string nameOfParameter)
    {
        TimelineParameter[] listOfParameters = tc.GetParameterList(false);
        for(int i = 0; i < listOfParameters.Length; ++i)
        {
            if(listOfParameters[i]._name == nameOfParameter)
            {
                return listOfParameters[i];
            }
        }
        Debug.LogError(string.Format("Couldn't find Parameter of name {0}", nameOfParameter));
        return null;
    }
}
