/*
 * Holds three multicast callbacks for an asynchronous texture load. Subscribers register through
 * the Add and Remove methods. The loader reports through OnComplete, OnProgress and OnError, each
 * of which calls every subscriber in the order added.
 */
using UnityEngine;

public class LoadAsyncListener : MonoBehaviour
{
	public delegate void OnTextureLoadCompleteListener(Texture2D texture);
	public delegate void OnProgressListener(float progress);
	public delegate void OnErrorListener(string error);

	protected OnTextureLoadCompleteListener _onComplete;
	protected OnProgressListener _onProgress;
	protected OnErrorListener _onError;
	
	public void AddCompleteListener(OnTextureLoadCompleteListener listener) 
	{
		_onComplete += listener;
	}
	
	public void RemoveCompleteListener(OnTextureLoadCompleteListener listener) 
	{
		_onComplete -= listener;
	}
	
	public void OnComplete(Texture2D texture) 
	{
		// The null check covers the case with no subscribers, which would otherwise throw. A
		// listener added twice is called twice.
		if (_onComplete != null) 
		{
			_onComplete(texture);
		}
	}
	
	public void AddProgressListener(OnProgressListener listener)
	{
		_onProgress += listener;
	}
	
	public void RemoveProgressListener(OnProgressListener listener)
	{
		_onProgress -= listener;
	}

	public void OnProgress(float progress)
	{
		if (_onProgress != null) 
		{
			_onProgress(progress);
		}
	}

	public void AddErrorListener(OnErrorListener listener)
	{
		_onError += listener;
	}
	
	public void RemoveErrorListener(OnErrorListener listener)
	{
		_onError -= listener;
	}

	public void OnError(string error)
	{
		if (_onError != null) 
		{
			_onError(error);
		}
	}
	
}
