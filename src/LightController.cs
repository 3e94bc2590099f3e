/*
 * Controls the sprite of a light entity: it sets the sprite from config, can grow the sprite in
 * when the entity enters the world, and then makes it pulse. For born type 1, EnterWorld tweens
 * the scale up from zero over 0.3 s and starts pulsing after a 300 ms timer; otherwise pulsing
 * starts at once. Update does nothing while isLeave is set or no light is attached.
 */
using UnityEngine;
using Com.Data;
using Com.Core;

public class LightController : MonoBehaviour
{
    public EntityLight light;
    private GameObject bright;

    private CircleCollider2D circleCollider;
    private SpriteRenderer spriteRenderer;
    private TweenScale tweenScale;

    private float brightTime;
    private float darkTime;
    private int bornType;

    private float scale;
    private bool canScale = false;
    private float speed = 20;
    private float adj = 90;
    private int adjDir = 1;

    public bool isLeave = false;

    private void Awake()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        circleCollider = gameObject.GetComponent<CircleCollider2D>();
    }

    private void Update()
    {
        if (isLeave)
        {
            return;
        }

        if (light == null)
        {
            return;
        }

        if (canScale && (light.type == EntityType.Light))
        {
            // adj moves back and forth between 75 and 90 at 20 per second, reversing direction at
            // each end.
            adj = adj + speed * Time.deltaTime * adjDir;

            if (adj >= 90)
            {
                adjDir = -1;
                adj = 90;
            }

            if (adj <= (90 - 15))
            {
                adjDir = 1;
                adj = (90 - 15);
            }

            // adj*π/360 radians is adj/2 degrees. At adj 90 the scale is cos 45°*1.2 ≈ 0.85, and
            // at 75 it is cos 37.5°*1.2 ≈ 0.95. This absolute scale replaces the light.scale set
            // by the tween.
            scale = Mathf.Cos(adj * Mathf.PI / 360) * 1.2f;

            gameObject.transform.localScale = new Vector3(scale, scale, scale);

        }
    }

    public void SetBornType(int type, TLight cfg)
    {
        bornType = type;
        spriteRenderer.sprite = BodyPool.GetSprite(cfg.spriteName);
    }

    public void EnterWorld()
    {
        canScale = false;

        if (bornType == 1 && light.type == EntityType.Light)
        {
            gameObject.transform.localScale = Vector3.zero;
            TweenScale.Begin(gameObject, 0.3f, Vector3.one * light.scale).method = UITweener.Method.EaseIn;

            // The 300 ms delay matches the 0.3 s tween, so pulsing starts once the grow-in ends.
            TimerHeap.AddTimer(300, 0, () =>
            {
                canScale = true;
            });

        }
        else
        {
            canScale = true;
        }

    }
}
