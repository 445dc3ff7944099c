/*
 * Plays a one-shot pulse on a pooled sprite: each time the TrashMan pool spawns it, it grows from
 * 0.2 to full scale in 0.5 seconds and then despawns itself, while Update fades the sprite from
 * the colour passed to SetColor to transparent.
 */
using UnityEngine;

using Prime31.ZestKit;


public class ClickPulse : MonoBehaviour
{
	public tk2dSprite sprite;		
		
	private Color mInitialColor;
	private Color mClearColor;
	private float mFadeProgress;

	public Color spriteColor{
		get{ return sprite.color;}
		set{ sprite.color = value;}
	}
	
	void Awake(){
		TrashManRecyclableObject spawner = this.GetComponent<TrashManRecyclableObject>();
		if (spawner != null) { 
			spawner.onSpawnedEvent += OnSpawned;
			spawner.onDespawnedEvent += OnDespawned;
		}
	}	
	
	void OnSpawned () {
		gameObject.transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);
		this.gameObject.transform.ZKlocalScaleTo( Vector3.one, 0.5f ).setEaseType( EaseType.Linear ).setCompletionHandler( OnCompletePulse ).start();
	}
	
	void OnDespawned () {
	}

	void Update()
	{
		// At rate 2 the fade completes after 0.5 seconds, in step with the scale tween, and
		// Color.Lerp clamps any progress past 1.
		mFadeProgress += Time.deltaTime * 2.0f;
		spriteColor = Color.Lerp (mInitialColor, mClearColor, mFadeProgress);
	}

	void OnCompletePulse( ITween<Vector3> tween )
	{
		TrashMan.despawn ( gameObject );
	}

	public void SetColor(Color c)
	{
		mFadeProgress = 0.0f;
		mInitialColor = c;
		mClearColor = c;
		mClearColor.a = 0.0f;
	}
}
