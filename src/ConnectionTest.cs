/*
 * Checks internet reachability on a background thread by fetching a fixed page and looking for a
 * marker string near its start, then raises success, redirect or failure events on the main
 * thread. CheckConnection starts the worker. The worker only writes a pending state, and Update
 * copies it into State on the next frame. The State setter then dispatches the matching listener
 * event. Listeners register through static methods that reach the scene instance returned by
 * Instance.
 */
using UnityEngine;
using System.Threading;
using System.Net;
using System.IO;

public class ConnectionTest : MonoBehaviour
{
    public enum ConnectionState
    {
        INVALID,
        CONNECTING,
        NO_CONNECTION,
        CONNECTED,
        REDIRECTED
    }

    public delegate void OnConnectionSuccess();
    public delegate void OnConnectionRedirect();
    public delegate void OnConnectionFail();

    private int  _timeout;
    private Thread _t;
    private string _url;
    private string _replyContent;

    private ConnectionState _state;
    /// <summary>
    /// State computed by the worker thread and waiting for Update to apply it; INVALID means
    /// nothing is pending.
    /// </summary>
    private ConnectionState _nextState;

    private int _bufferSize;
	
	#region public properties
    public int Timeout 
    {
        get { return _timeout; }
        set { _timeout = value; }
    }

    public ConnectionState State
    {
        get { return _state; }
        private set
        {
            _state = value;

            // Each assignment raises the event for the new value, so assigning CONNECTED twice
            // notifies success listeners twice.
            SendEvent(value);
        }
    }

    public static ConnectionTest Instance
    {
        get
        {
            // Looks up the scene object on first access and caches it; it stays null if no
            // ConnectionTest exists, and the static methods then throw.
            if (_instance == null )
            {
                _instance = FindObjectOfType<ConnectionTest>();
            }

            return _instance;
        }
    }

    #endregion

    #region unity methods

    void Awake()
    {
        _state = ConnectionState.INVALID;
        _nextState = ConnectionState.INVALID;

        // Timeout is in milliseconds and applies to both the request and the stream read; at most
        // _bufferSize characters of the reply are examined.
        _bufferSize = 80;
        _replyContent = "schema.org/WebPage";
        _url = "http://www.google.com";
        _timeout = 6000;

        _t = null;
    }

	void Update () 
	{
        // Applies the worker's result on the main thread, so listeners can use Unity calls;
        // resetting to INVALID makes each result fire only once.
        if ( _nextState != ConnectionState.INVALID )
        {
            State = _nextState;
            _nextState = ConnectionState.INVALID;
        }
	
	}

    #endregion

    #region public methods

    public static void CheckConnection()
    {
        // Skips starting a thread while a check is in flight, so repeated calls do not overlap.
        if (Instance.State != ConnectionState.CONNECTING )
        {
            Instance.StartConnectionThread();
        }
    }

    public static void AddConnectionSuccessListener(OnConnectionSuccess listener)
    {
        Instance._onSuccess += listener;
    }

    public static void RemoveConnectionSuccessListener(OnConnectionSuccess listener)
    {
        Instance._onSuccess -= listener;
    }


    public static void AddConnectionFailListener(OnConnectionFail listener)
    {
        Instance._onFail += listener;
    }

    public static void RemoveConnectionFailListener(OnConnectionFail listener)
    {
        Instance._onFail -= listener;
    }


    public static void AddConnectionRedirectListener(OnConnectionRedirect listener)
    {
        Instance._onRedirect += listener;
    }

    public static void RemoveConnectionRedirectListener(OnConnectionRedirect listener)
    {
        Instance._onRedirect -= listener;
    }

    #endregion

    #region private methods

    private void StartConnectionThread()
    {
        _t = new Thread(new ThreadStart(HasConnection_INTERAL));

        _t.Start();
        // Set after the thread starts; CONNECTING raises no event, so listeners hear only the
        // final result.
        State = ConnectionState.CONNECTING;
    }

    private void SendEvent( ConnectionState state)
    {
        switch( state )
        {
            case ConnectionState.CONNECTED:
                OnSuccess();
                break;
            case ConnectionState.REDIRECTED:
                OnRedirect();
                break;
            case ConnectionState.NO_CONNECTION:
                OnFail();
                break;
            //Do nothing
            case ConnectionState.CONNECTING:
            case ConnectionState.INVALID:
            default:
                break;
        }
    }

    private void OnSuccess()
    {
        if( _onSuccess != null)
            _onSuccess();
    }

    private void OnRedirect()
    {
        if (_onRedirect != null)
            _onRedirect();
    }


    private void OnFail()
    {
        if (_onFail != null)
            _onFail();
    }

    private void HasConnection_INTERAL()
    {
        string htmlResult = GetHtmlFromUri();

        // Empty text covers exceptions, timeouts and statuses outside the accepted range;
        // non-empty text without the marker is reported as REDIRECTED.
        if ( htmlResult == string.Empty )
        {
            _nextState =ConnectionState.NO_CONNECTION;
        }
        else if ( !htmlResult.Contains( "schema.org/WebPage") )
        {
            _nextState = ConnectionState.REDIRECTED;
        }
        else
            _nextState = ConnectionState.CONNECTED;
    }

    private string GetHtmlFromUri()
    {
        string html = string.Empty;

        System.Uri url = new System.Uri(_url);

        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
        httpWebRequest.Timeout = _timeout;
        httpWebRequest.ReadWriteTimeout = _timeout;

        try
        {
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                // A status outside this range leaves html empty, which HasConnection_INTERAL
                // reports as NO_CONNECTION.
                bool responseIsValid = (int)httpWebResponse.StatusCode >= 200 && (int)httpWebResponse.StatusCode < 299;

                if (responseIsValid)
                {
                    using (StreamReader stringReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        // A single Read fills at most 80 characters, so the marker must appear
                        // within them for the result to be CONNECTED.
                        char[] buffer = new char[_bufferSize];
                        stringReader.Read(buffer, 0, buffer.Length);

                        foreach (char toBeAppended in buffer)
                        {
                            html += toBeAppended;
                        }
                    }
                }
            }
        }
        catch
        {
            // GetResponse throws WebException for error statuses and network failures, so all of
            // those end up as NO_CONNECTION.
            return string.Empty;
        }

        return html;
    }

	#endregion//Private Functions
	
	#region Private Varaiables
    /// <summary>
    /// Private events, reachable only through the static add and remove methods.
    /// </summary>
    private event OnConnectionSuccess _onSuccess;
    private event OnConnectionRedirect _onRedirect;
	private event OnConnectionFail _onFail;

	private static ConnectionTest _instance = null;
	

	#endregion//Private Varaiables
}
