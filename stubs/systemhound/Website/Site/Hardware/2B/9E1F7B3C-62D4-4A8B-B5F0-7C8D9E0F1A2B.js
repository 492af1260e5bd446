MachineDetail("Memory", "16 GB");
