/*
 * Plain data holder for one host entry, with string fields starting empty rather than null.
 */
using UnityEngine;

/// <summary>
///   host define
/// </summary>
public class HostInfo
{
  public long aliveTime;
  public string type = string.Empty;
  public string serverName = string.Empty;     // host name
  public string comment = string.Empty;
  public string ip = string.Empty;
}
