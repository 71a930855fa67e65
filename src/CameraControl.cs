/*
 * Drives an orthographic camera that is panned by right-mouse drag or keys and zoomed by wheel or
 * keys. Zoom is held as a 0 to 1 fraction, m_zoomInterp, and raised to m_zoomCurve before being
 * mapped onto the m_minZoom to m_maxZoom range of orthographicSize. A call to BlendTo starts a
 * timed eased move of position and zoom, and player input is ignored in Update until that blend
 * finishes.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
	//=========================================================================
	// PUBLIC VARIABLES
	//=========================================================================
	public Player			m_targetPlayer;
	public bool				m_isInverted;
	public float			m_cameraSpeed		= 0.25f;
	public bool				m_zoomAroundCursor	= true;
	public float			m_zoomSpeed			= 0.75f;
	/// <summary>
	/// Exponent applied to the zoom fraction, which gives finer steps near the closest zoom; with
	/// the defaults a fraction of 0.5 gives 0.25, so size = 5 + 95 * 0.25 = 28.75.
	/// </summary>
	public float			m_zoomCurve			= 2.0f;
	public float			m_minZoom			= 5.0f;
	public float			m_maxZoom			= 100.0f;
	public float			m_keyPanSpeed		= 5.0f;
	public float			m_keyZoomSpeed		= 0.5f;

	//=========================================================================
	// PROTECTED VARIABLES
	//=========================================================================
	protected bool			m_isBlending		= false;
	protected float			m_blendStartTime	= 0.0f;
	protected float			m_blendEndTime		= 0.0f;
	protected float			m_blendStartZoom	= 0.0f;
	protected float			m_blendTargetZoom	= 0.0f;
	/// <summary>
	/// The blend and the input paths both read and write this fraction, so a blend's end zoom
	/// becomes the start point for wheel zooming; 0.25 gives 5 + 95 * 0.0625 = 10.9375.
	/// </summary>
	protected float			m_zoomInterp		= 0.25f;
	protected Vector3		m_blendSource		= Vector3.zero;
	protected Vector3		m_blendTarget		= Vector3.zero;

	//=========================================================================
	// UNITY FUNCTIONS
	//=========================================================================
	void Update()
	{
		if(m_isBlending)
		{
			// Progress from 0 to 1 over the blend window, capped at 1 so an overdue frame lands
			// exactly on target. A blendTime of zero lands on target at once.
			float blendLerp = (m_blendEndTime > m_blendStartTime) ? Mathf.Min(1.0f, (Time.time - m_blendStartTime) / (m_blendEndTime - m_blendStartTime)) : 1.0f;
			float camX = Mathf.SmoothStep(m_blendSource.x, m_blendTarget.x, blendLerp);
			float camY = Mathf.SmoothStep(m_blendSource.y, m_blendTarget.y, blendLerp);
			// Only x and y are eased, and the current z is kept, so the z of the BlendTo target is
			// never applied.
			this.transform.position = new Vector3(camX, camY, this.transform.position.z);

			m_zoomInterp = Mathf.SmoothStep(m_blendStartZoom, m_blendTargetZoom, blendLerp);
			camera.orthographicSize = m_minZoom + (m_maxZoom - m_minZoom) * Mathf.Pow(m_zoomInterp, m_zoomCurve);

			// Once progress reaches 1 the flag drops and input handling resumes on the next frame.
			m_isBlending = (blendLerp < 1.0f);
		}
		else
		{
			// Mouse movement if right-click is held down
			if(Input.GetMouseButton(1))
			{
				Vector3 moveAmt = new Vector3(Input.GetAxis("MouseX"), Input.GetAxis("MouseY"), 0.0f);
				// Pan speed grows with the ratio of current size to the minimum, so at size 100 a
				// drag moves the camera 20 times as far as at size 5. Mouse deltas are per frame
				// already, so they are not scaled by deltaTime.
				float moveScale = (camera.orthographicSize / m_minZoom) * m_cameraSpeed * (!m_isInverted ? 1.0f : -1.0f);
				this.transform.position += moveAmt * moveScale;
			}
			else
			{
				// Key movement
				float keyX	= Input.GetAxis("KeyX");
				float keyY	= Input.GetAxis("KeyY");
				float moveScale = (camera.orthographicSize / m_minZoom) * m_keyPanSpeed * (!m_isInverted ? 1.0f : -1.0f);
				this.transform.position += new Vector3(keyX, keyY, 0.0f) * moveScale * Time.deltaTime;
			}

			// Mouse wheel to zoom
			float mouseZoom = Input.GetAxis("MouseWheel");
			float keyZoom	= Input.GetAxis("KeyZ");
			// A wheel step changes the fraction directly, while held zoom keys are scaled by
			// deltaTime, and the result is clamped to 0 to 1.
			m_zoomInterp = Mathf.Clamp(m_zoomInterp + (mouseZoom * m_zoomSpeed) + (keyZoom * m_keyZoomSpeed * Time.deltaTime), 0.0f, 1.0f);
			// The world point under the cursor is sampled before and after the resize; moving the
			// camera by their difference keeps the same world point under the cursor.
			Vector3 mouseWorldBefore = camera.ScreenToWorldPoint(Input.mousePosition);
			camera.orthographicSize = m_minZoom + (m_maxZoom - m_minZoom) * Mathf.Pow(m_zoomInterp, m_zoomCurve);
			Vector3 mouseWorldAfter = camera.ScreenToWorldPoint(Input.mousePosition);

			if(m_zoomAroundCursor)
			{
				camera.transform.position += (mouseWorldBefore - mouseWorldAfter);
			}
		}
	}

	//=========================================================================
	// PUBLIC FUNCTIONS
	//=========================================================================
	public void BlendTo(Vector3 target, float zoomPercent, float blendTime)
	{
		// Captures the current position and zoom fraction as the blend start; zoomPercent uses the
		// same 0 to 1 scale as m_zoomInterp and is not clamped here.
		m_blendSource		= this.transform.position;
		m_blendTarget		= target;
		m_blendStartZoom	= m_zoomInterp;
		m_blendTargetZoom	= zoomPercent;
		m_blendStartTime	= Time.time;
		m_blendEndTime		= Time.time + blendTime;
		m_isBlending		= true;
	}
}
