/*
 * Raises and lowers a square shield around a ground position. SetShieldOn stores the position and
 * width and sets on, and Update starts ToggleShield whenever on and shieldOn differ. ToggleShield
 * sizes the mesh, collider walls and bounds, then animates the _VCutoff dissolve and the frame
 * until the target is reached. While the shield is up, the five colliders are enabled only when
 * the listener is inside the shield bounds, and a loop sound grows louder as the listener nears a
 * wall.
 */
using System.Collections;
using UnityEngine;

public class ShieldManager : MonoBehaviour {
  public static ShieldManager instance;

  public GameObject shieldMesh;
  public Transform listener;

  public float shieldWidth = 200;
  public float shieldHeight = 200;

  Material mat;

  public bool on;
  public Vector3 position;

  bool shieldOn;

  float onCuttoff;
  float offCutoff = 2.5f;
  float onOffSpeed = 0.6f;

  float targetCutoff;

  float cutoff;

  float shieldThickness = 2;

  Vector2 offset;
  float widthPerU = 1;

  [Header("Shield Frame")]
  public Transform frame;
  public float startTranslationV = 1.5f;
  public float endTranslationV;
  
  [Header("Pulse Animation")]
  public float pulseSpeed = 0.5f;
  public float pulseMag = 0.2f;

  [Header("Audio")]
  public AudioClip startClip;
  public AudioClip loopClip;
  AudioSource loop;
  AudioSource source;

  float startVolume = 1f;
  float loopVolume = 0.7f;

  /// <summary>
  /// The roof and four walls, all disabled until the shield is raised.
  /// </summary>
  BoxCollider roof, posZ, negZ, posX, negX;
  Rect box;

  Bounds shieldBounds;

  void Awake()
  {
    instance = this;
    mat = shieldMesh.GetComponent<Renderer>().material;
    roof = gameObject.AddComponent<BoxCollider>();
    posZ = gameObject.AddComponent<BoxCollider>();
    negZ = gameObject.AddComponent<BoxCollider>();
    posX = gameObject.AddComponent<BoxCollider>();
    negX = gameObject.AddComponent<BoxCollider>();
    roof.enabled = false;
    posZ.enabled = false;
    negZ.enabled = false;
    posX.enabled = false;
    negX.enabled = false;
    // Texture scale per unit of width, so later widths keep the same texture density; for example,
    // scale 4 over width 200 gives 0.02, and width 100 then gets scale 2.
    widthPerU = mat.GetTextureScale("_SliceGuide").x / shieldWidth;
    source = SoundUtils.AddAudioSource(gameObject, true);
    loop = SoundUtils.AddAudioSource(gameObject, false);
    loop.clip = loopClip;
    loop.loop = true;
    loop.spatialize = false;
    loop.volume = 0;
  }

  void Update()
  {
    // ToggleShield sets shieldOn before its first yield, so one change of on starts only one
    // coroutine.
    if(on && !shieldOn || !on && shieldOn)
    {
      StartCoroutine(ToggleShield());
    }
    PulseShieldMaterial();
    ModulateLoopVolume();
    AllowPlayerBackInside();
  }

  void AllowPlayerBackInside()
  {
    // The colliders only block from inside, so a listener outside can walk back in through the
    // walls.
    if (!shieldOn)
      return;

    var containsPlayer = shieldBounds.Contains(listener.transform.position);

    roof.enabled = containsPlayer;
    posZ.enabled = containsPlayer;
    negZ.enabled = containsPlayer;
    posX.enabled = containsPlayer;
    negX.enabled = containsPlayer;
  }

  void ModulateLoopVolume()
  {
    if (!on)
      return;

    //when inside
    //get shortest distance to the sides
    var playerPos = listener.position;

    // box x/y are world x/z; the distance to the nearest edge line, capped at 25, sets the volume.
    // At 10 units it is (25 - 10) / 25 * 0.7 = 0.42, and at 25 or more it is 0.
    var minX = Mathf.Abs(box.min.x - playerPos.x);
    var maxX = Mathf.Abs(box.max.x - playerPos.x);
    var minY = Mathf.Abs(box.min.y - playerPos.z);
    var maxY = Mathf.Abs(box.max.y - playerPos.z);

    var shortestX = Mathf.Min(minX, maxX);
    var shortestY = Mathf.Min(minY, maxY);

    var shortestDist = Mathf.Min(shortestX, shortestY);

    var maxFade = 25;

    shortestDist = Mathf.Min(maxFade, shortestDist);

    loop.volume = (maxFade-shortestDist) / maxFade * loopVolume;
  }

  IEnumerator ToggleShield()
  {
    shieldOn = on;

    if(on)
    {
      // Forced to ground level, which ToggleCollision relies on when it centres the bounds at half
      // the height.
      position.y = 0;
      transform.position = position;

      shieldMesh.transform.localScale = new Vector3(shieldWidth, shieldHeight, shieldWidth);
      mat.SetTextureScale("_SliceGuide", new Vector2(widthPerU * shieldWidth, shieldThickness));
      loop.volume = 0;
      loop.Play();
      source.PlayOneShot(startClip, startVolume);
    } else
    {
      loop.Stop();
    }

    ToggleCollision();

    cutoff = mat.GetFloat("_VCutoff");
    // onCuttoff is never assigned, so raising targets 0 and lowering targets 2.5.
    targetCutoff = on ? onCuttoff : offCutoff;

    frame.gameObject.SetActive(true);
    shieldMesh.SetActive(true);

    while(true)
    {
      cutoff = Mathf.MoveTowards(cutoff, targetCutoff, onOffSpeed * Time.deltaTime);
      mat.SetFloat("_VCutoff", cutoff);

      var framePos = new Vector3(0, 0, 0);
      // Below startTranslationV, the frame rises toward local y 1 at full scale. Above it, the
      // frame shrinks to nothing at offCutoff; with 1.5 and 2.5, a cutoff of 2 gives scale 0.5.
      if (cutoff <= startTranslationV)
      {
        framePos.y = cutoff / startTranslationV;
        frame.localScale = Vector3.one;
      } else
      {
        var scale = 1-(cutoff-startTranslationV)/(offCutoff-startTranslationV);
        frame.localScale = new Vector3(scale, scale, scale);
        framePos.y = 1;
      }

      frame.localPosition = framePos;

      // Once within 0.01 of the target, the loop ends, and the mesh and frame stay visible only if
      // the shield is up.
      if (Mathf.Abs(cutoff - targetCutoff) < 0.01f)
      {
        frame.gameObject.SetActive(shieldOn);
        shieldMesh.SetActive(shieldOn);
        
        break;
      }

      yield return null;
    }
  }

  void PulseShieldMaterial()
  {
    // The slice offset swings between -0.5 and 0.5 over about 126 s; the slice amount pulses
    // between 0 and pulseMag.
    offset.x = (Mathf.Sin(Time.time * 0.05f) * 0.5f);
    mat.SetTextureOffset("_SliceGuide", offset);
    mat.SetFloat("_SliceAmount", Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad*pulseSpeed)*pulseMag));
  }

  public void SetShieldOn(Vector3 p, float width)
  {
    position = p;
    shieldWidth = width;
    on = true;
  }

  public void ToggleCollision()
  {
    roof.enabled = on;
    posZ.enabled = on;
    negZ.enabled = on;
    posX.enabled = on;
    negX.enabled = on;

    if (on)
    {
      var halfHeight = shieldHeight * 0.5f;
      var halfWidth = shieldWidth * 0.5f;

      // Centres and sizes are in this object's local space: the walls sit at plus and minus half
      // the width, and the roof sits at full height.
      roof.center = new Vector3(0, shieldHeight, 0);
      roof.size = new Vector3(shieldWidth, shieldThickness, shieldWidth);

      posZ.center = new Vector3(0, halfHeight, halfWidth);
      posZ.size = new Vector3(shieldWidth, shieldHeight, shieldThickness);

      negZ.center = new Vector3(0, halfHeight, -halfWidth);
      negZ.size = new Vector3(shieldWidth, shieldHeight, shieldThickness);

      posX.center = new Vector3(halfWidth, halfHeight, 0);
      posX.size = new Vector3(shieldThickness, shieldHeight, shieldWidth);

      negX.center = new Vector3(-halfWidth, halfHeight, 0);
      negX.size = new Vector3(shieldThickness, shieldHeight, shieldWidth);

      // box is in world x/z, taken from the current position; it feeds the loop volume and both
      // bounds.
      box = Rect.MinMaxRect(transform.position.x - halfWidth, transform.position.z - halfWidth, transform.position.x + halfWidth, transform.position.z + halfWidth);
      
      var boundsSize = new Vector3(shieldWidth, shieldHeight, shieldWidth);

      shieldBounds = new Bounds(new Vector3(box.center.x, shieldHeight*0.5f, box.center.y), boundsSize);
    }
  }

  public Vector3 ClampToWithinShield(Vector3 position)
  {
    var modShieldSize = new Vector3(shieldWidth, shieldHeight, shieldWidth);

    // Shrunk to 90%, so with width 200 a point is kept within 90 units of the centre in x and z; a
    // point already inside comes back unchanged.
    modShieldSize *= 0.9f;

    var modBounds = new Bounds(new Vector3(box.center.x, shieldHeight * 0.5f, box.center.y), modShieldSize);

    return modBounds.ClosestPoint(position);
  }
}
