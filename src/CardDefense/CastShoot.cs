/*
 * Projectile cast: for energy skills Init feeds the caster's team energy bar. Otherwise it
 * launches a pooled bullet from the caster's position plus fireOffset, with a Fly component and a
 * trigger collider sized from skill data. OnAfterHit deactivates the bullet, which returns it to
 * the pool. Update only processes delayed hits, so CastInstant's timed hit and End never run here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
	public class CastShoot : CastInstant
	{
		public Vector2 fireOffset = new Vector2(0, 0);
		private const float boxCollider2DRetractionY = 8f;
		/// <summary>
		/// Computed once on the first Init as the UI root's active height divided by 40, so 800
		/// gives 20; it is 20 when no UI root exists.
		/// </summary>
		private static float boxCollider2DMinX = 0f;

		private List<GameObject> bulletObjs = new List<GameObject>();

		public override void Init(Skill pSkill, Targets pTargets)
		{
			if (boxCollider2DMinX <= 0f)
			{
				if (UIRoot.list.Count > 0)
				{
					boxCollider2DMinX = UIRoot.list[0].activeHeight / 40f;
				}
				else
				{
					boxCollider2DMinX = 20f;
				}
			}

			base.Init(pSkill, pTargets);
			if (pSkill.data.effectType == EffectType.Energy)
			{
				HeroTeam heroTeam = pSkill.owner.chrType == Character.ChrType.Friend ? Fight.Instance.heroTeam1 : Fight.Instance.heroTeam2;
				heroTeam.energyBar.CreateAndPush(pSkill.owner, skill.data.elements);
				return;
			}

			// Reuses the first inactive bullet from this cast's pool and creates a new one only
			// when all are active.
			GameObject objBullet = null;
			int cnt = bulletObjs.Count;
			for (int i = 0; i < cnt; ++i)
			{
				GameObject obj = bulletObjs[i];
				if (!obj.activeSelf)
				{
					objBullet = obj;
					objBullet.SetActive(true);
					break;
				}
			}

			if (objBullet == null)
			{
				objBullet = Fight.Instance.CreateBullet().gameObject;
				bulletObjs.Add(objBullet);
			}

			if (pSkill.owner.chrType == Character.ChrType.Friend)
			{
				objBullet.layer = Fight.friendBulletLayer;
			}
			else
			{
				objBullet.layer = Fight.enemyBulletLayer;
			}

			objBullet.transform.localPosition = skill.owner.transform.localPosition +
				new Vector3(fireOffset.x, fireOffset.y, 0);

			Bullet bullet = objBullet.GetComponent<Bullet>();
			if (bullet == null)
			{
				Debug.LogError("Bullet is null.", skill.owner);
				return;
			}
			Fly fly = objBullet.GetComponent<Fly>();
			fly.Init(this);
			fly.afterHit += OnAfterHit;

			if (objBullet.collider2D != null)
			{
				objBullet.collider2D.enabled = false;
			}
			// Curved paths get a small circle with discrete collision. Straight paths get a box
			// whose height covers castPath tiles less 8, so tile height 100 and castPath 3 give
			// 292, with continuous collision.
			if (pSkill.data.isCurve)
			{
				CircleCollider2D circle = objBullet.gameObject.AddMissingComponent<CircleCollider2D>();
				circle.enabled = true;
				circle.isTrigger = true;
				circle.radius = 5;

				Rigidbody2D rigidBody = objBullet.GetComponent<Rigidbody2D>();
				if (rigidBody != null)
				{
					rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
				}
			}
			else
			{
				BoxCollider2D box = objBullet.gameObject.AddMissingComponent<BoxCollider2D>();
				box.enabled = true;
				box.isTrigger = true;
                box.size = new Vector2(CastShoot.boxCollider2DMinX,
                    Fight.tileHeight * pSkill.data.castPath - boxCollider2DRetractionY);

				Rigidbody2D rigidBody = objBullet.GetComponent<Rigidbody2D>();
				if (rigidBody != null)
				{
					rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
				}
			}
			
		}

		private void OnAfterHit(Fly pFly, Character pChr)
		{
			pFly.afterHit -= OnAfterHit;
			pFly.gameObject.SetActive(false);
		}

		public override void Update()
		{
			UpdateDelayedHits();
		}
	}
}
