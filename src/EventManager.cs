/*
 * Acts as a scene-wide event hub, routing calls to one EventHandler per payload type plus one for
 * events without a payload. Listeners meet only when both the event ID and the payload type T
 * match exactly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
	public static EventManager instance
	{
		get
		{
			return SingletonBehaviour< EventManager >.instance;
		}
	}

	void Awake()
	{
		// Claims the singleton slot, so instance returns this object instead of searching the
		// scene.
		SingletonBehaviour< EventManager >.instance = this;
	}

	Dictionary<Type, object> m_eventHandlers_params_1 = new Dictionary<Type, object>();
	EventHandler m_eventHandler_params_0 = new EventHandler();
	
	/// <summary>
	/// Creates the handler for T on first use and stores it as object, keyed by typeof(T), then
	/// casts it back.
	/// </summary>
	EventHandler<T> getEventHandler <T>()
	{
		if( !m_eventHandlers_params_1.ContainsKey( typeof( T ) ) )
		{
			m_eventHandlers_params_1.Add( typeof(T), new EventHandler<T> () );
		}
		return (EventHandler<T>)m_eventHandlers_params_1[ typeof( T ) ];
	}

	public void register<T>(string eventID, EventHandler<T>.Callback cb)
	{
		getEventHandler<T>().register( eventID, cb );
	}

	public void register(string eventID, EventHandler.Callback cb)
	{
		m_eventHandler_params_0.register( eventID, cb );
	}

	public void unregister<T>(string eventID, EventHandler<T>.Callback cb)
	{
		getEventHandler<T>().unregister( eventID, cb ); 
	}

	public void unregister(string eventID, EventHandler.Callback cb)
	{
		m_eventHandler_params_0.unregister( eventID, cb ); 
	}

	public void fire<T>(string eventId, T t)
	{
		getEventHandler<T>().fire( eventId, t );
	}

	public void fire(string eventID)
	{
		m_eventHandler_params_0.fire( eventID ); 
	}
}
