/*
 * Keeps named events, each holding a multicast delegate of callbacks. Register adds a callback,
 * unregister removes one, and fire invokes everything registered under an ID. The generic version
 * passes one argument of type T and the plain version none, with otherwise identical logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventHandler<T>
{
	public delegate void Callback(T t);
	
	Dictionary<string, Callback> m_events   = new Dictionary<string, Callback>();
	public EventHandler () {}
	
	public void register(string eventID, Callback cb)
	{
	    // Null callbacks are ignored, and registering the same callback twice makes fire invoke it
	    // twice.
	    if (m_events.ContainsKey(eventID) && cb != null)
	    {
	        m_events[eventID] += cb;
	    }
	    else if (cb != null)
	    {
	        m_events.Add(eventID, cb);
	    }
	}
	
	public void unregister(string eventID, Callback cb)
	{
	    if (m_events.ContainsKey(eventID) && cb != null)
	    {
	        m_events[eventID] -= cb;
			
	        // Removing the last callback leaves null, so the key is dropped and fire cannot invoke
	        // a null delegate.
	        if (m_events[eventID] == null)
	        {
	            m_events.Remove( eventID );
	        }
	    }
	}

	public void fire( string eventId, T t )
	{
		if (m_events.ContainsKey(eventId))
	    {
			m_events[eventId]( t );
	    }
	}
}


public class EventHandler
{
	public delegate void Callback();
	
	Dictionary<string, Callback> m_events   = new Dictionary<string, Callback>();
	public EventHandler () {}
	
	public void register(string eventID, Callback cb)
	{
	    if (m_events.ContainsKey(eventID) && cb != null)
	    {
	        m_events[eventID] += cb;
	    }
	    else if (cb != null)
	    {
	        m_events.Add(eventID, cb);
	    }
	}
	
	public void unregister(string eventID, Callback cb)
	{
	    if (m_events.ContainsKey(eventID) && cb != null)
	    {
	        m_events[eventID] -= cb;
			
	        if (m_events[eventID] == null)
	        {
	            m_events.Remove( eventID );
	        }
	    }
	}

	public void fire( string eventId )
	{
		if (m_events.ContainsKey(eventId))
	    {
			m_events[eventId]();
	    }
	}
}
