using UnityEngine;

/// <summary>
/// Keeps itself in its grid cell's RepulsionEntities. While CanBeRepulsed, it is pushed away from
/// each entity that CanRepulseOthers in its own and the neighbouring cells and is nearer than the
/// radius; the push grows as the two get closer.
/// </summary>
public class RepulsionEntity : GridPartitionEntity
{
    public bool CanBeRepulsed;
    public bool CanRepulseOthers;

    [SerializeField] private float _radius = 1f;
    [SerializeField] private float _pushSpeed = 5f;

    private GridPartitionCell _cell;

    private void Update()
    {
        HandleGrid();
        if (!CanBeRepulsed || _cell == null)
        {
            return;
        }

        Vector2 position = transform.position;
        Vector2 push = Vector2.zero;
        foreach (var cell in _cell.NeighboursAndSelf)
        {
            foreach (var other in cell.RepulsionEntities)
            {
                if (other == this || !other.CanRepulseOthers)
                {
                    continue;
                }

                Vector2 away = position - (Vector2)other.transform.position;
                float distance = away.magnitude;
                // Two entities on the same point have no direction to push along.
                if (distance > 0f && distance < _radius)
                {
                    push += away / distance * (1f - distance / _radius);
                }
            }
        }

        if (push != Vector2.zero)
        {
            transform.position += (Vector3)(push * (_pushSpeed * Time.deltaTime));
        }
    }

    private void OnDisable()
    {
        if (_cell != null)
        {
            _cell.RepulsionEntities.Remove(this);
        }
        _cell = null;
    }

    private void HandleGrid()
    {
        var cell = GridPartition.GetCellFromWorld(transform.position);
        if (cell == _cell)
        {
            return;
        }
        if (_cell != null)
        {
            _cell.RepulsionEntities.Remove(this);
        }
        _cell = cell;
        if (_cell != null)
        {
            _cell.RepulsionEntities.Add(this);
        }
    }
}
