/*
 * Runs one persistent background loop that keeps a GoopManager session alive. When no session
 * exists or a refresh is flagged, the loop refreshes it. Otherwise it sends queued events one at a
 * time, and when idle it pings every 30 seconds. The static notify and flush methods forward to
 * the live instance and do nothing when there is none. Login and reset first wait for the manager
 * to be idle, then flag a session refresh that the loop carries out.
 */
using UnityEngine;
using System.Collections;
using eltero;
using Slog = NordeniaDebug;

public class GoopDriver : MonoBehaviour
{
  static GoopDriver m_goop_driver = null;
  bool              m_paused;
  bool              m_should_refresh_session;
  bool              m_need_to_update_player_data;
  uint              m_next_ping;

  // first party login
  public static void notify_facebook_login(string facebook_id, string facebook_name)
  {
    if (m_goop_driver != null)
    {
      m_goop_driver.StartCoroutine(m_goop_driver.first_party_login(facebook_id, facebook_name));
    }
  }

  // reset state
  public static void notify_reset()
  {
    if (m_goop_driver != null)
    {
      m_goop_driver.StartCoroutine(m_goop_driver.reset());
    }
  }

  public static void flush_player_data()
  {
    if (m_goop_driver != null)
    {
      m_goop_driver.flush();
    }
  }

  void Awake()
  {
    DontDestroyOnLoad(gameObject);
    // The static entry points reach the manager only through this field, which OnDestroy clears
    // again.
    m_goop_driver = this;
  }

  void Update()
  {
  }

  void Start()
  {
    StartCoroutine(goop_main());
  }

  void OnDestroy()
  {
    m_goop_driver = null;
  }

  void OnApplicationPause(bool pauseStatus)
  {
    if( pauseStatus )
    {
      this.m_paused = true;
    }
    else
    {
      this.m_paused = false;
    }
  }

  IEnumerator goop_main()
  {
    GoopManager.instance.boot_event(null);

    while (true)
    {
      // allow coroutine to sleep for a while if paused or no
      // network access.
      if (m_paused)
      {
        // After the pause sleep, the rest of the loop body still runs once before the next check.
        yield return new WaitForSeconds(5f);
      }

      if (Application.internetReachability != NetworkReachability.NotReachable)
      { 
        // Session work takes priority over queued events and pings.
        if (!GoopManager.instance.has_session || m_should_refresh_session)
        {
          GoopManager.instance.refresh_session();

          m_should_refresh_session = false;

          while (GoopManager.instance.refreshing_session)
          {
            yield return null;
          }

          // if session couldn't be refreshed then wait before trying again.
          if (!GoopManager.instance.has_session)
          {
            // Waits 10 seconds before the next refresh attempt. Title settings are fetched only
            // after a successful refresh.
            yield return new WaitForSeconds(10f);
          }
          else
          {
            GoopManager.instance.refresh_title_settings();
          }
        }
        else if (GoopManager.instance.has_queued_events)
        {
          GoopManager.instance.process_next_queued_event();

          // Don't hit backend at a rate > 1qps.
          while (GoopManager.instance.busy)
          {
            yield return new WaitForSeconds(1f);
          }
        }
        else
        {
          // m_next_ping starts at 0, so the first idle pass pings at once.
          if (Util.unix_timestamp() > m_next_ping)
          {
            GoopManager.instance.ping_session();

            // ping every 30 seconds.
            m_next_ping = Util.unix_timestamp() + 30;
          }

          yield return new WaitForSeconds(1f);
        }
      }
      else
      {
        // Losing connectivity forces a fresh session once the network returns.
        m_should_refresh_session = true;

        yield return new WaitForSeconds(10f);
      }
    }
  }

  IEnumerator first_party_login(string facebook_id, string facebook_name)
  {
    // wait until the session refresh is done before we proceed with login.
    while (GoopManager.instance.refreshing_session)
    {
      yield return null;
    }

    facebook_login_local(facebook_id, facebook_name);
  }

  IEnumerator reset()
  {
    // wait until pending requests are done before resetting.
    while (GoopManager.instance.busy)
    {
      yield return null;
    }

    Slog.Log("GoopDriver: resetting.");

    GoopManager.instance.reset();

    m_should_refresh_session = true;
  }

  void facebook_login_local(string facebook_id, string facebook_name)
  {
    if (facebook_id != null)
    {
      Slog.Log("GoopDriver: facebook login with: " + facebook_id);

      // An id that differs from the manager's current player makes the loop rebuild the session on
      // its next pass.
      if (facebook_id != GoopManager.instance.player_platform_uid)
      {
        Slog.Log("GoopDriver: will refresh session due to changed facebook_id.");

        m_should_refresh_session = true;
      }

      Slog.Log("GoopDriver: setting facebook login info");

      GoopManager.instance.set_facebook_login(facebook_id, facebook_name);
    }
    else
    {
      Slog.LogWarning("GoopDriver: null facebook_id on service login.");
    }
  }

  void flush()
  {
    Slog.Log("GoopDriver: flushing");

    GoopManager.instance.on_application_exit();
  }
}
