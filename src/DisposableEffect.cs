using System;
using UnityEngine;

public class DisposableEffect : MonoBehaviour
{
    private GameObject target;
    private DameData dameData;
    private Action onDone;
    private Vector3 startPos;
    private Vector3 endPos;
    private float duration;
    private float timer;
    private bool isFlying;
    private bool isFollowTarget;
    private bool isLanded = true;

    public void StartEffect(float duration, GameObject target, DameData dameData = null, bool isFlying = false, Action onDone = null)
    {
        this.duration = duration;
        this.target = target;
        this.dameData = dameData;
        this.isFlying = isFlying;
        this.onDone = onDone;
        isFollowTarget = true;
        timer = 0f;
        isLanded = false;
        if (duration <= 0)
        {
            Land();
        }
    }

    public void StartEffectWithoutDmgData(float duration, Vector3 position, bool isFlying = false)
    {
        this.duration = duration;
        this.isFlying = isFlying;
        endPos = position;
        isFollowTarget = false;
        timer = 0f;
        isLanded = duration <= 0;
        if (!isFlying || duration <= 0)
        {
            transform.position = position;
        }
    }

    private void Start()
    {
        startPos = transform.position;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        float t = duration > 0 && timer < duration ? timer / duration : 1f;
        if (isFollowTarget)
        {
            if (target != null)
            {
                Vector3 to = target.transform.position;
                if (isFlying)
                {
                    to = new Vector3(Mathf.Lerp(startPos.x, to.x, t), Mathf.Lerp(startPos.y, to.y, t));
                }
                transform.position = new Vector3(to.x, to.y, transform.position.z);
            }
        }
        else if (isFlying && !isLanded)
        {
            transform.position = new Vector3(Mathf.Lerp(startPos.x, endPos.x, t), Mathf.Lerp(startPos.y, endPos.y, t), Mathf.Lerp(startPos.z, endPos.z, t));
        }
        if (!isLanded && timer >= duration)
        {
            Land();
            Destroy(gameObject);
        }
    }

    private void Land()
    {
        isLanded = true;
        if (dameData != null && target != null && target.activeInHierarchy)
        {
            CharObject charObject = target.GetComponent<CharObject>();
            if (charObject is Undead)
            {
                charObject.RecievedDame(dameData.dame, dameData.dir, dameData.isTransArmor);
            }
            else if (charObject != null)
            {
                charObject.RecievedDame(dameData.dame);
            }
        }
        if (onDone != null)
        {
            onDone();
        }
    }
}
