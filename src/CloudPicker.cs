/*
 * Hands out cloud prefabs from its serialized groups. Both getters always read the first group in
 * CloudGroupList, so other groups and the CloudType field are never consulted. They return the
 * stored GameObject references as they are, or log a message and return null when the list is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudPicker : MonoBehaviour
{
    public List<CloudGroup> CloudGroupList;
    public enum CloudType
    {
        Normal, Storm, Lighting
    };

    [System.Serializable]
    public class CloudGroup
    {
        public CloudType CloudType;
        public GameObject[] Clouds;
        public GameObject CheckPointCloud; 

    }
    public bool isFake;
    #region Clouds references 
    public GameObject ActivateRandomCloud()
    {


        if (CloudGroupList.Count > 0)
        {

            CloudGroup clouds = CloudGroupList[0];

            return _randomCloud(clouds.Clouds);
        }
        else
        {
            Debug.Log("the fuck are my clouds  at ?");
            return null;
        }
    }

    public GameObject ActivatecheckPointCloud()
    {
        if(CloudGroupList.Count>0)
        {
            CloudGroup clouds = CloudGroupList[0];

            return clouds.CheckPointCloud;

        }
        else
        {
            Debug.LogError("Couldn't find a checkpoint Cloud");
            return null;
        }
    }

    private GameObject _randomCloud(GameObject[] prefabArray)
    {
    
        // Integer Random.Range excludes the upper bound, so each array entry is equally likely to
        // be picked.
        return prefabArray[Random.Range(0, prefabArray.Length)];
    }


    public void ResetClouds()
    {
    }
    #endregion
}
