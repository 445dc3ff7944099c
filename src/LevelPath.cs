/*
 * Shows a path segment between level buttons in one of three looks: complete, not complete, or
 * empty with both pieces hidden. DisablePath hides the whole segment.
 */
using UnityEngine;

public class LevelPath : MonoBehaviour 
{
    public GameObject pathComplete;
    public GameObject pathNotComplete;
    

    public enum PathType
    {
        Empty,
        Complete,
        NotComplete,
    }

	void Awake () 
    {
        GameUtils.Assert(pathComplete, "assert failed");
        GameUtils.Assert(pathNotComplete, "assert failed");
	}

    void Start()
    {

    }

    void OnDestroy()
    {

    }

    void Update()
    {
    }

    public void DisablePath()
    {
        gameObject.SetActive(false);
    }

    public void SetPath(PathType path)
    {
        // Both pieces are hidden first, so at most one is ever visible after the call; Empty and
        // unknown values leave both hidden.
        pathComplete.SetActive(false);
        pathNotComplete.SetActive(false);
        

        switch (path)
        {
            case PathType.Complete:
                pathComplete.SetActive(true);
                break;
            case PathType.Empty:
                return;
            case PathType.NotComplete:
                pathNotComplete.SetActive(true);
                break;
            default:
                return;

        }
    }

}
