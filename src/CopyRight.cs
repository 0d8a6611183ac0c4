/*
 * On Awake, sets this object's Label to a fixed notice plus the app version.
 */
using UnityEngine;

public class CopyRight : MonoBehaviour
{

        void Awake()
        {
                // Needs a Label on this same GameObject.
                var label = GetComponent<Label>();
                label.text = string.Format("©2015 Belvator  星光童年  版权所有 v{0}", AppInfo.GetVersion());

        }
}
