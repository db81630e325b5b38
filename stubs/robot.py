# Stand-in for the RCB-4 board: acknowledges each command, then reports its motion done.
import sys, time
while head := sys.stdin.buffer.read(1):
    command = head + sys.stdin.buffer.read(head[0] - 1)
    sys.stdout.buffer.write(bytes([4, command[1], 6, 0]))
    time.sleep(command[3] / 100)
    sys.stdout.buffer.write(bytes(8))
