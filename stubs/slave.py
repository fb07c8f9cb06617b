# Device stand-in: a Modbus slave in place of the PLC, for trying the program and the Modbus
# library stand-in (stubs/Modbus) against. Uses Debian's python3-pymodbus 3.0.
#   /usr/bin/python3 stubs/slave.py PORT            Modbus TCP on 127.0.0.1:PORT
#   /usr/bin/python3 stubs/slave.py rtu DEVICE      Modbus RTU on a serial line, 115200 8N1
#   /usr/bin/python3 stubs/slave.py ascii DEVICE    Modbus ASCII on a serial line, 115200 8N1
# A serial line for testing: a socat pty pair, the slave on one end, the master on the other:
#   socat pty,raw,echo=0,link=/tmp/ttyMB0 pty,raw,echo=0,link=/tmp/ttyMB1 &
#   /usr/bin/python3 stubs/slave.py rtu /tmp/ttyMB0     (the master opens /tmp/ttyMB1)
# Mono's SerialPort.Open fails on a pty unless the master runs with stubs/ptyshim.c preloaded (README).
# Any slave id is answered. 100 points per table, addresses 0-99; writes are kept in memory.
# Start values: coils 1,0,1,0...; discrete inputs on at every third (0,3,6...);
# holding registers i*10; input registers 100+i. Serves until killed.
import logging
import sys

from pymodbus.datastore import (ModbusSequentialDataBlock, ModbusServerContext,
                                ModbusSlaveContext)
from pymodbus.server import StartSerialServer, StartTcpServer
from pymodbus.transaction import ModbusAsciiFramer, ModbusRtuFramer

# pymodbus logs every exception response and every disconnect as ERROR: keep it quiet.
logging.getLogger("pymodbus").setLevel(logging.CRITICAL)

store = ModbusSlaveContext(
    co=ModbusSequentialDataBlock(0, [1 - i % 2 for i in range(100)]),
    di=ModbusSequentialDataBlock(0, [int(i % 3 == 0) for i in range(100)]),
    hr=ModbusSequentialDataBlock(0, [i * 10 for i in range(100)]),
    ir=ModbusSequentialDataBlock(0, [100 + i for i in range(100)]),
    zero_mode=True)
context = ModbusServerContext(slaves=store, single=True)

if len(sys.argv) == 2:
    StartTcpServer(context=context, address=("127.0.0.1", int(sys.argv[1])))
elif len(sys.argv) == 3 and sys.argv[1] in ("rtu", "ascii"):
    framer = ModbusRtuFramer if sys.argv[1] == "rtu" else ModbusAsciiFramer
    StartSerialServer(context=context, framer=framer, port=sys.argv[2], baudrate=115200,
                      bytesize=8, parity="N", stopbits=1)
else:
    sys.exit("usage: slave.py PORT | rtu DEVICE | ascii DEVICE")
