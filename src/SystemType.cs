public enum SystemType { yellowDwarf }
