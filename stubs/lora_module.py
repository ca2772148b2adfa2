#!/usr/bin/env python3
# 替身：两个由无线连接的USB-LoRa模块，各在一个伪终端上（无真实模块可用）。
# 用法：python3 stubs/lora_module.py PORT_A PORT_B [--drop N]
import argparse
import os
import pty
import select
import sys
import time
import tty

STX, ETX, OTA = 0xAA, 0x55, 0x80
CMD_INFO, CMD_RF_SET, CMD_LED, CMD_ACK, CMD_PAIR, CMD_VER, CMD_UPGRADE, CMD_FILE = \
    0x16, 0x17, 0x18, 0x19, 0x1A, 0x1B, 0x1C, 0x20
GAP = 0.03  # 透传模式下的空闲间隔（秒）


def make_frame(cmd, data):
    body = bytes([cmd, 0, 0]) + bytes(data)
    x = 0
    for c in body:
        x ^= c
    return bytes([STX, len(data) + 4]) + body + bytes([x, ETX])


class Module:
    drop = count = 0  # 每第drop个文件/固件包（包0除外）丢失
    def __init__(self, name, link, version):
        self.name, self.version, self.peer = name, version, None
        self.master, self.slave = pty.openpty()  # 保留从端句柄，程序重开串口不受影响
        tty.setraw(self.master)
        tty.setraw(self.slave)
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(self.slave), link)
        self.id = bytes([0x4C, 0x4F, 0x52, 0x41, 0, 0, 0, ord(name)])
        self.buf, self.last, self.send_n = b'', 0.0, 0
        self.transparent = self.boot = self.pairing = False
        self.rf = [8, 0, 1, 7, 0, 10, 5]  # 前导码,带宽序号,编码率,SF,跳频周期,信道,发射功率dBm
        self.rssi = -120
        self.fw = {}

    def log(self, text):
        print(self.name + ': ' + text, flush=True)

    def version_text(self):
        return ('Bootloader ' if self.boot else 'SGW ') + self.version

    def answer(self, data):
        os.write(self.master, data if isinstance(data, bytes) else data.encode() + b'\r\n')

    def radio(self, pkt):
        self.log('packet sent by radio, %d bytes' % len(pkt))
        self.peer.hear(pkt, self)

    def hear(self, pkt, sender):
        self.rssi = sender.rf[6] - 60
        cmd = pkt[2] if pkt[0] == STX and len(pkt) > 6 else None
        if cmd is not None and cmd & 0x7F == CMD_PAIR and len(pkt) == 7:
            if self.pairing:
                self.log('pair request heard, ID sent back')
                self.radio(make_frame(cmd, self.id))
            else:
                self.log('pair request heard and dropped, not pairing')
            return
        if cmd == CMD_VER | OTA:
            self.log('version request heard')
            self.radio(('SGW ' + self.version + '\r\n').encode())
            return
        if cmd is not None and cmd & 0x7F in (CMD_FILE, CMD_UPGRADE) and (pkt[3] or pkt[4]) and Module.drop:
            Module.count += 1
            if Module.count % Module.drop == 0:
                self.log('packet %d lost' % (pkt[3] << 8 | pkt[4]))
                return
        self.log('packet heard, %d bytes' % len(pkt))
        os.write(self.master, pkt)

    def feed(self, data):
        if data:
            self.buf += data
            self.last = time.time()
        while self.buf:
            b = self.buf
            if self.send_n:  # AT+rf_send之后的N个原始字节
                if len(b) < self.send_n:
                    return
                n, self.send_n = self.send_n, 0
                self.buf = b[n:]
                self.radio(b[:n])
                self.answer('OK')
            elif b[0] == STX:
                if len(b) < 2 or len(b) < b[1] + 3:
                    return
                self.buf = b[b[1] + 3:]
                self.frame(b[:b[1] + 3])
            elif b.startswith(b'+++'):
                self.buf = b[3:]
                self.transparent = False
                self.log('command mode')
                self.answer('OK')
            elif self.transparent:
                if time.time() - self.last < GAP:
                    return
                i = b.find(STX, 1)
                self.buf = b[i:] if i > 0 else b''
                self.radio(b[:i] if i > 0 else b)
                self.answer('OK')
            else:
                i = b.find(b'\r')
                if i < 0:
                    return
                self.buf = b[i + 1:]
                self.at(b[:i].decode(errors='replace'))

    def at(self, line):
        rf = self.rf
        if line == 'AT+VERSION=?':
            self.answer(self.version_text())
        elif line in ('AT+GPIO=8,2', 'AT+GPIO=16,2'):
            self.log('LED%d toggled' % (1 if line == 'AT+GPIO=8,2' else 2))
            self.answer('OK')
        elif line == 'AT+rf_config=?':
            self.answer('Preamble:%d,BandWidth:%d,CodeRate:%d,SF:%d,HopPeriod:%d,Channel:%d,TxPower:%d'
                        % (rf[0], 125 << rf[1], rf[2], rf[3], rf[4], rf[5], rf[6]))
        elif line.startswith('AT+rf_config='):
            try:
                values = [int(v) for v in line[13:].split(',')]
            except ValueError:
                values = []
            if len(values) != 7:
                self.answer('ERROR')
                return
            self.rf = values
            self.log('RF settings taken: %s' % values)
            self.answer('OK')
        elif line == 'AT+RF_RSSI=?':
            self.answer('RSSI:%d' % self.rssi)
        elif line.startswith('AT+rf_send=1,1000,') and line[18:].isdigit():
            self.send_n = int(line[18:])
            self.answer(b'>')
        elif line == 'AT+ENTM':
            self.transparent = True
            self.log('transparent mode')
            self.answer('OK')
        elif line == 'AT+UPDATE':
            self.boot = True
            self.log('bootloader')
            self.answer('OK')
        else:
            self.answer('ERROR')

    def frame(self, f):
        cmd, data, x = f[2], f[5:-2], 0
        for c in f[2:-1]:
            x ^= c
        if x != 0 or f[-1] != ETX:
            self.answer('ERROR')
        elif self.boot and cmd == CMD_UPGRADE and data:
            self.firmware(f[3] << 8 | f[4], data)
        elif self.transparent or cmd & OTA:
            self.radio(f)
            self.answer('OK')
        elif cmd == CMD_INFO:
            rf = self.rf
            self.answer(make_frame(CMD_INFO, [rf[0] >> 8, rf[0] & 0xFF] + rf[1:6] + [(rf[6] + 4) & 0xFF]))
        elif cmd == CMD_RF_SET and len(data) == 8:
            self.rf = [data[0] << 8 | data[1]] + list(data[2:7]) + [data[7] - 4]
            self.log('RF settings taken: %s' % self.rf)
            self.answer(make_frame(CMD_ACK, []))
        elif cmd == CMD_LED and data:
            self.log('LED%d toggled' % data[0])
            self.answer('OK')
        elif cmd == CMD_VER:
            self.answer(self.version_text())
        elif cmd == CMD_PAIR and data:
            self.pairing = data[0] != 0
            self.log('pairing ' + ('on' if self.pairing else 'off'))
            self.answer('OK')
        elif cmd == CMD_UPGRADE and not data:
            self.boot = True
            self.log('bootloader')
            self.answer('OK')
        else:
            self.answer('ERROR')

    def firmware(self, index, data):
        self.fw[index] = data
        self.answer('OK')
        if 0 in self.fw and len(self.fw) >= (self.fw[0][0] << 8 | self.fw[0][1]):
            size = sum(len(d) for i, d in self.fw.items() if i)
            self.log('firmware taken, %d bytes; application' % size)
            self.fw, self.boot = {}, False


def main():
    p = argparse.ArgumentParser()
    p.add_argument('port_a')
    p.add_argument('port_b')
    p.add_argument('--drop', type=int, default=0)
    args = p.parse_args()
    Module.drop = args.drop
    a, b = Module('A', args.port_a, 'V1.0.A'), Module('B', args.port_b, 'V1.0.B')
    a.peer, b.peer = b, a
    mods = {a.master: a, b.master: b}
    while True:
        ready = select.select(list(mods), [], [], 0.01)[0]
        for fd, m in mods.items():
            m.feed(os.read(fd, 4096) if fd in ready else b'')


if __name__ == '__main__':
    try:
        main()
    except KeyboardInterrupt:
        sys.exit(0)
