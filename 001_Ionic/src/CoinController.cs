/*
 * Runs one pooled reward coin. Init arms a delayed flight, and Move tweens the coin to the counter
 * and arms the return. ReturnToPool then credits the reward through Collect and hands the object
 * back. A tap on the coin while it waits starts the flight early.
 */
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using System.Numerics;
using Random = UnityEngine.Random;

public class CoinController : MonoBehaviour
{
	/// <summary>
	/// Seconds a coin rests where it spawned before Move runs on its own.
	/// </summary>
	public const float coinWaitTime = 2f;
	[SerializeField] [HideInInspector] Transform _target;
	[SerializeField] [HideInInspector] ObjectPool _pool;
	[SerializeField] [HideInInspector] BigInteger reward;
	[SerializeField] [HideInInspector] bool rubyReward;
	[HideInInspector]
	bool leftover;

	public void Init(ObjectPool pool, Transform target, BigInteger r, bool rubies, bool spareChange = false)
	{
		leftover = spareChange;
		_pool = pool;
		// Clearing both timers first keeps a reused coin from firing a Move or ReturnToPool left
		// over from its previous use.
		CancelInvoke("Move");
		CancelInvoke("ReturnToPool");
		rubyReward = rubies;
		_target = target;
		reward = r;
		Invoke("Move", coinWaitTime);
	}

	public void Move()
	{
		// _target.position is read as a screen point and converted to world space; the 0.25 s
		// tween matches the ReturnToPool delay, so the coin is credited as it arrives.
		tweenId = DOTween.To(() => transform.position, x => transform.position = x,
			Camera.main.ScreenToWorldPoint(_target.position), 0.25f).intId;
		Invoke("ReturnToPool", 0.25f);
		GlobalManager.Instance.activeSimulator.SpawnCoinText(transform.position, "+" + reward.GetText());
	}

	public void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Vector2 mousPos = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
				Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
			// A coin already flying to the counter is not tapped again.
			if (IsInvoking("Move") && GetComponent<BoxCollider2D>().OverlapPoint(mousPos))
			{
				// Both timers are cleared before Move schedules a fresh ReturnToPool, so the
				// reward is credited once.
				CancelInvoke("Move");
				CancelInvoke("ReturnToPool");
				Move();
				if (!rubyReward) GlobalManager.Instance.activeSimulator.questManager.OnCoinCollected();
			}
		}
	}

	int tweenId = -1;

	public void ReturnToPool()
	{
		// Crediting runs before the object goes back to the pool, while reward and the flags still
		// hold this coin's values.
		Collect();
		_pool.ReturnObject(gameObject);
	}

	public void Collect()
	{
		CancelInvoke("Move");
		CancelInvoke("ReturnToPool");
		if (!rubyReward)
		{
			GlobalManager.Instance.activeSimulator.AddCoins(reward);
			SoundManager.Instance.PlayCoinCollect();
			GlobalManager.Instance.gameplayUI.coinsImage.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() =>
			{
				GlobalManager.Instance.gameplayUI.coinsImage.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			});
		}
		else
		{
			GlobalManager.Instance.AddRubies(reward);
			UIManager.Soundy.PlaySound("CollectRuby");
			
			GlobalManager.Instance.gameplayUI.rubiesImage.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() =>
			{
				GlobalManager.Instance.gameplayUI.rubiesImage.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			});
		}

		// Spare-change coins also advance the quest, whichever currency they pay.
		if (leftover)
		{
			GlobalManager.Instance.activeSimulator.questManager.OnSpareChangeCollected();
		}
	}
	
}
