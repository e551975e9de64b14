using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
//HealthBar class for spawnable health bars over the heads of enemies
public class HealthBar : AppBase, IDamageable, IHealable
{
    private Slider slider;
    private CanvasGroup canvasGroup;

    private Stats owner;
    private float height;

    [SerializeField]
    private Image healthBarImage;
    private Color healthBarColor;

    private void Start()
    {
    	//store components
    	slider = GetComponentInChildren<Slider>();
        // The CanvasGroup sits on the slider object, and EaseHealth fades only that.
        canvasGroup = slider.gameObject.GetComponent<CanvasGroup>();

        //store owner component and remove self from their existing parent
        owner = GetComponentInParent<Stats>();
        Collider col = owner.GetComponentInChildren<Collider>();
        // Fixed once here as the collider transform's y plus 2.5 half-heights, so y 0 with
        // extents.y 1 gives 2.5.
        height = col.transform.position.y + col.bounds.extents.y * 2.5f;

        // Registers for damage and heal only, with no invulnerability callbacks.
        owner.AddListener(this, this, null);

    	//set health bar properties
        slider.maxValue = owner.MaxHP;
        slider.value = owner.MinHP;

        healthBarColor = healthBarImage.color;

        // Detached so only position follows the owner, through Update. It stays hidden until the
        // first damage or heal.
        transform.SetParent(null);
        gameObject.SetActive(false);
    }

    private void Update()
    {
    	if (owner.gameObject != null)
    	{
    		//mimic owner's position
        	Vector3 position = owner.transform.position;
        	position.y = height;
            transform.position = position;
        }
        else
        {
        	gameObject.SetActive(false);
        }
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {	
    	//if there is actually damage being done
        if (_damageInfo.MinHP > 0)
        {

            // After a lethal hit MinHP is at or below zero, so the bar that OnDeath hid stays
            // hidden.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            // Restarting cancels the previous hold, so the bar stays up 2 seconds after the latest
            // change.
            StopAllCoroutines();
            StartCoroutine(EaseHealth(_damageInfo.MinHP, _damageInfo.MaxHP));
            StartCoroutine(FlashHealth());
        }
    }

    private IEnumerator EaseHealth(float _minhp, float _maxhp)
    {
    	//setup bar
        canvasGroup.alpha = 1;
        slider.maxValue = _maxhp;

        //tween slider value to new health value
        Tweener tweener = slider.DOValue(_minhp, 0.15f);

        //wait until tween is done
        yield return new WaitUntil(() => !tweener.IsPlaying());

        //wait 2 seconds
        yield return new WaitForSeconds(2);
        
        //tween out bar
        canvasGroup.DOFade(0, 0.25f);
    }

    public void OnDeath()
    {
        slider.value = 0f;
        gameObject.SetActive(false);
    }

    private IEnumerator FadeOut() {
        //fade out
        while(canvasGroup.alpha != 0) {
            yield return null;
            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0, Time.deltaTime * 5);
        }
    	gameObject.SetActive(false);
    }
    private IEnumerator FlashHealth()
    {
    	//initial tween to opaque
        healthBarImage.color = healthBarColor;
        var dotween1 = healthBarImage.DOColor(Color.white, 0.15f);

        //wait until tween has finished then invert
        yield return new WaitUntil(() => !dotween1.IsPlaying());
        healthBarImage.DOColor(healthBarColor, 0.15f);
    }

    public void OnHealed(float _minhp, float _maxhp)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        StopAllCoroutines();
        StartCoroutine(EaseHealth(_minhp, _maxhp));
    }
}
