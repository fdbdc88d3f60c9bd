using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace game
{
    [System.Serializable]
    public struct StageIncom
    {
        public ResourceList Resources;
    }

    [System.Serializable]
    public struct StageNeed
    {
        public Sprite NeedShow;

        public ResourceList Resources;
    }

    [System.Serializable]
    public struct StageNeedWorker
    {
        public E_PEOPLE_TYPE workerType;
        public string Animation;
    }

    [System.Serializable]
    public struct TutorialArrowConfig
    {
        public UnityEngine.UI.Button tipButton;
        public string tipObjectName;
        public CUniversalObject universalObject;
        public int stopCount;

        public bool isHide;
    }
}
