/// <summary>
/// Handler signature taking the raising object and its CamUpdateEventArgs payload.
/// </summary>
public delegate void CamUpdateEvent(object source, CamUpdateEventArgs e);
