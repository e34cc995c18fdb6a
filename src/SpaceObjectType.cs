public enum SpaceObjectType { star, planet, gasGiant }
