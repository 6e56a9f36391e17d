/*
 * Keeps a 5x5 grid of floor tiles around the player so the ground seems endless. Init must run
 * before the first FixedUpdate, because only Init sets the player reference and the grid. After
 * that, each physics step checks how far the player is from the centre tile. When that distance
 * exceeds one tile size, the whole grid shifts one tile toward the player.
 */
using UnityEngine;

namespace ALNERO.Core
{
	public class EndlessLevelManager : MonoBehaviour
	{
		private Transform _playerTransform;

		private GameObject[,] _tileMap;
		private float _tileSize;

		private float _moveDistance;

		public void Init(Transform playerTransform)
		{
			_tileMap = new GameObject[5, 5];
			_playerTransform = playerTransform;

			var tileGO = Resources.Load("Prefabs/Entities/Level/Tile") as GameObject;
			_tileSize = tileGO.transform.localScale.x;
			_moveDistance = _tileSize * 0.5f;

			Vector3 startTilePos = new Vector3(
				_playerTransform.position.x - _tileSize * 2,
				_playerTransform.position.y - 1.3f,
				_playerTransform.position.z + _tileSize * 2);


			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					// With tile size s, tile [j, i] lands at x = player x + s*(j-1) and z = player
					// z + s*(1-i). The centre tile [2,2] therefore sits at offset (+s, -s) from
					// the player, 1.3 units below.
					_tileMap[j, i] = Instantiate(tileGO, transform);
					_tileMap[j, i].transform.position = new Vector3(
						startTilePos.x + _tileSize * (j + 1),
						startTilePos.y,
						startTilePos.z - _tileSize * (i + 1)
						);
				}
			}
		}

		private void FixedUpdate()
		{
			UpdateMap();
		}


		private void UpdateMap()
		{
			// Distance is measured in 3D, so the 1.3 vertical offset counts toward the threshold.
			if (Vector3.Distance(_playerTransform.position, _tileMap[2, 2].transform.position) > _tileSize)
			{
				Vector2 direction = Vector2.zero;

				// Each axis is always set to +1 or -1, so the grid always moves diagonally by one
				// tile in both x and z.
				if (_playerTransform.position.x > _tileMap[2, 2].transform.position.x)
				{
					direction.x = 1;
				}
				else
				{
					direction.x = -1;
				}

				if (_playerTransform.position.z > _tileMap[2, 2].transform.position.z)
				{
					direction.y = 1;
				}
				else
				{
					direction.y = -1;
				}

				MoveAllTiles(direction);
			}
		}

		private void MoveAllTiles(Vector2 direction)
		{
			Vector3 moveDelta = new Vector3();
			moveDelta.x = direction.x == -1 ? -_tileSize : direction.x == 1 ? _tileSize : 0;
			moveDelta.z = direction.y == -1 ? -_tileSize : direction.y == 1 ? _tileSize : 0;

			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					// All tiles move together and the array is not reordered, so [2,2] remains the
					// centre tile.
					_tileMap[j, i].transform.position += moveDelta;
				}
			}
		}
	}
}
