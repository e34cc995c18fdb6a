public enum PointType { resoursePoint, biologycalPoint, artificalPoint, energyPoint, activePoint }
